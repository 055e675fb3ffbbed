/*
 * Touch input callbacks: start at a world position, hold, end, and press.
 */
using UnityEngine;

namespace SELTAVEL
{
    public interface ITouchable
    {
        void Input_OnStartTouch(Vector3 worldPosition);
        void Input_OnHolding();
        void Input_OnEndTouch();

        void Input_OnPressed();
    }
}
