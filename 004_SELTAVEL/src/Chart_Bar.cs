/*
 * A pooled bar whose position, size and color its owner sets. Its button press is forwarded to the
 * one callback given through Do_Subscribe, and Recycle clears that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MHUtils;

namespace SELTAVEL
{
    public class Chart_Bar : MonoBehaviour, IRecyclable
    {
        [SerializeField]
        private RectTransform thisRectT;
        [SerializeField]
        private Image image;
        [SerializeField]
        private MH_Button button;

        private Action onPressed;

        private void Awake()
        {
            button.onButtonPressed.AddListener(on_ButtonPressed);
        }

        /// <summary>
        /// Returns the anchored position with y raised by the bar's height.
        /// </summary>
        public Vector2 Get_Position()
        {
            Vector2 position = thisRectT.anchoredPosition;
            position.y += thisRectT.sizeDelta.y;

            return position;
        }

        public void Do_SetPosition(Vector2 position)
        {
            thisRectT.anchoredPosition = position;
        }

        public void Do_SetSize(Vector2 size)
        {
            thisRectT.sizeDelta = size;
        }

        public void Do_SetColor(Color color)
        {
            image.color = color;
        }

        /// <summary>
        /// Replaces any earlier callback rather than adding to it.
        /// </summary>
        public void Do_Subscribe(Action onPressed)
        {
            this.onPressed = onPressed;
        }

        public void Recycle()
        {
            // Drops the callback so a reused bar can't call back into its previous owner.
            onPressed = null;
        }

        private void on_ButtonPressed()
        {
            onPressed?.Invoke();
        }
    }
}
