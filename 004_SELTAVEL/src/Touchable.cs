/*
 * Base component for objects that react to touch; it gives every ITouchable callback an empty
 * virtual body, so subclasses override only what they need.
 */
using UnityEngine;

namespace SELTAVEL
{
    public abstract class Touchable : MonoBehaviour, ITouchable
    {
        #region Touchable
        public virtual void Input_OnStartTouch(Vector3 worldPosition)
        {
        }

        public virtual void Input_OnHolding()
        {
        }

        public virtual void Input_OnEndTouch()
        {
        }

        public virtual void Input_OnPressed()
        {

        }
        #endregion
    }
}
