/*
 * Wraps a single Action as an ITouchable so that a press is routed to that callback. The
 * constructor builds the hijack token group around this instance. Touch start, end and holding are
 * ignored.
 */
using MHUtils;
using System;
using UnityEngine;

namespace SELTAVEL
{
    public class HijackObject : ITouchable
    {
        // -KeyPoint- Variables
        public HijackTokenGroup<ITouchable> tokenGroup { get; private set; }
        private Action onPressed;


        // -KeyPoint- Constructor
        public HijackObject(Action onPressed)
        {
            this.onPressed = onPressed;
            tokenGroup = new HijackTokenGroup<ITouchable>(this);
        }



        // -KeyPoint- Implementation: ITouchable
        public void Input_OnPressed()
        {
            // A null callback makes the press do nothing.
            onPressed?.Invoke();
        }

        public void Input_OnStartTouch(Vector3 worldPosition)
        {
            // Do nothing
        }

        public void Input_OnEndTouch()
        {
            // Do nothing
        }

        public void Input_OnHolding()
        {
            // Do nothing
        }
    }
}
