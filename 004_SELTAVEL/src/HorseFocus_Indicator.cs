/*
 * Shows a progress-bar indicator. Its width is a 0 to 1 fill fraction set through anchorMax.x, its
 * color switches between in-progress and done, and it can play a scale bump on bumpAnchor. Any
 * running bump is stopped and the scale is reset before a new bump starts or the indicator is
 * reset.
 */
using UnityEngine;
using UnityEngine.UI;
using MHUtils;

namespace SELTAVEL
{
    public class HorseFocus_Indicator : MonoBehaviour
    {
        [SerializeField] GameObject indicatorObject;
        [SerializeField] RectTransform indicatorRectT;
        [SerializeField] Image indicatorImage;
        [SerializeField] RectTransform bumpAnchor;

        [Space]
        [SerializeField] Color inProgressColor;
        [SerializeField] Color doneColor;

        Coroutine bumpRoutine;

        // Public Functions
        public void Do_SetIndicator(bool isComplete)
        {
            // Resets to a full bar in the done color that is visible only when complete.
            do_CancelBump();
            Do_SetVisible(isComplete);
            Do_SetFilled(1f);
            Do_SetColor(true);
        }

        public void Do_SetVisible(bool visible)
        {
            indicatorObject.SetActive(visible);
        }

        public void Do_SetFilled(float fillAmount)
        {
            // The right anchor is set to the fill fraction and the right offset to zero, so the
            // bar's right edge sits exactly at that fraction of the parent.
            indicatorRectT.anchorMax = new Vector2(fillAmount, indicatorRectT.anchorMax.y);
            indicatorRectT.offsetMax = new Vector2(0, indicatorRectT.offsetMax.y);
        }

        public void Do_SetColor(bool isDone)
        {
            indicatorImage.color = isDone ? doneColor : inProgressColor;
        }

        public void Do_Bump()
        {
            do_CancelBump();
            // StartCoroutine cannot run on an inactive object, so it returns after the scale has
            // been reset.
            if (!gameObject.activeInHierarchy)
                return;
            bumpRoutine = StartCoroutine(Coroutines.ScaleBump(bumpAnchor, 1.1f, 0.3f));
        }

        // Helpers
        void do_CancelBump()
        {
            if (bumpRoutine != null)
                StopCoroutine(bumpRoutine);
            // Restores the scale so a bump cut short does not leave the bar enlarged.
            bumpAnchor.localScale = Vector3.one;
        }
    }
}
