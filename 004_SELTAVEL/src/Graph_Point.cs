/*
 * One clickable data point. Do_SetPoint places it, and repeated Do_Animate calls can optionally
 * slide it vertically from a start y to its target y. Button presses are forwarded to a callback
 * given for each data set. Get_Position exposes its anchored position so Graph_Line can join
 * points.
 */
using System;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class Graph_Point : MonoBehaviour, IRecyclable
    {
        [SerializeField]    private RectTransform       thisRectT               = null;
        [SerializeField]    private MH_Button           button                  = null;

                            /// <summary>
                            /// True only when a start height was passed; otherwise Do_Animate
                            /// leaves the point where it is.
                            /// </summary>
                            private bool                animate                 = false;
                            private float               animateFromY            = default;
                            private float               animateToY              = default;

                            private Action              onPressed               = null;

        private void Awake()
        {
            button.onButtonPressed.AddListener(on_ButtonPressed);
        }

        // +-----------------------------------------------------------------+
        // |  Get                                                            |
        // +-----------------------------------------------------------------+

        public Vector2 Get_Position()
        {
            return thisRectT.anchoredPosition;
        }

        // +-----------------------------------------------------------------+
        // |  Functions                                                      |
        // +-----------------------------------------------------------------+

        public void Do_SetPoint(float xPos, float yPos, Color color, Action onPressed, float? animateFromY = null)
        {
            this.animate = animateFromY.HasValue;

            // Without a start height both ends equal yPos, so the point is placed directly at its
            // target.
            this.animateFromY   = animateFromY.HasValue ? animateFromY.Value : yPos;
            this.animateToY     = yPos;

            this.onPressed = onPressed;

            // The point starts at the animation's start height, and Do_Animate moves it toward
            // animateToY.
            thisRectT.anchoredPosition  = new Vector2(xPos, this.animateFromY);

            button.Do_SetDefaultColor(color);
        }

        // *This function gets called every frame the graph is animating.

        public void Do_Animate(float lerpValue)
        {
            if(!animate) return;

            // Unclamped, so factors past 1 overshoot: from 0 to 100, a factor of 0.5 gives 50 and
            // 1.1 gives 110.
            thisRectT.anchoredPosition   = new Vector2(thisRectT.anchoredPosition.x,  Mathf.LerpUnclamped(animateFromY, animateToY, lerpValue));
        }

        // +-----------------------------------------------------------------+
        // |  Implement - IRecyclable                                        |
        // +-----------------------------------------------------------------+

        public void Recycle()
        {
            // Drops the callback so a reused point cannot call an earlier data set's handler; the
            // next Do_SetPoint overwrites the position and animation fields.
            onPressed   = null;
        }

        // +-----------------------------------------------------------------+
        // |  Event Callbacks                                                |
        // +-----------------------------------------------------------------+

        // Button

        private void on_ButtonPressed()
        {
            // A press with no callback set does nothing.
            onPressed?.Invoke();
        }
    }
}
