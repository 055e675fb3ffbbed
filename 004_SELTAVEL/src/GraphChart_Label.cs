/*
 * A tooltip that shows a horizontal and a vertical value, is placed at a given Transform, and is
 * sized to fit the wider of its two texts; pressing its button hides it again.
 */
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    public class GraphChart_Label : MonoBehaviour
    {
        [SerializeField]    private RectTransform           positionRectT       = null;
        [SerializeField]    private RectTransform           sizeRectT           = null;
        [SerializeField]    private TextMeshProUGUI         horizontalValueText = null;
        [SerializeField]    private TextMeshProUGUI         verticalValueText   = null;
        [SerializeField]    private MH_Button               button              = null;

        #region Unity Functions

        private void Awake()
        {
            // Subscribed once in Awake, so re-enabling the label does not add the listener again.
            button.onButtonPressed.AddListener(on_ButtonPressed);
        }

        #endregion

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_ShowLabel(string horizontalValue, string verticalValue, Transform position)
        {
            Do_SetLabel(horizontalValue, verticalValue);
            // Takes the Transform's world position; the Vector3 converts implicitly to Vector2,
            // dropping z, and is applied as the rect's world position.
            Do_SetPosition(position.position);

            base.gameObject.SetActive(true);
        }

        public void Do_SetLabel(string horizontalValue, string verticalValue)
        {
            horizontalValueText.text    = horizontalValue;
            verticalValueText.text      = verticalValue;

            // Width is the wider text's preferred width plus 20 pixels, measured after the texts
            // above are assigned; height is left unchanged.
            sizeRectT.sizeDelta = new Vector2(Mathf.Max(horizontalValueText.preferredWidth, verticalValueText.preferredWidth) + 20f, sizeRectT.sizeDelta.y);
        }

        public void Do_SetPosition(Vector2  position)
        {
            positionRectT.position  = position;
        }

        // +-----------------------------------------------------------------+
        // |  Event Callbacks                                                |
        // +-----------------------------------------------------------------+

        // Button

        private void on_ButtonPressed()
        {
            base.gameObject.SetActive(false);
        }
    }
}
