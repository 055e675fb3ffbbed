using MHUtils;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace SELTAVEL
{
    /// <summary>
    /// Raises onHoldButton once per frame while the button is held down. The hold ends when the
    /// pointer is released or leaves the button.
    /// </summary>
    public class HoldButton : MH_Button
    {
        // -KeyPoint- Components
        [SerializeField]
        public UnityEvent onHoldButton = new UnityEvent();
        [SerializeField]
        public UnityEvent onStartHolding = new UnityEvent();
        [SerializeField]
        public UnityEvent onStopHolding = new UnityEvent();

        // -KeyPoint- Variables
        private Coroutine holdRoutine = null;



        // -KeyPoint- Overrides: MH_Button
        public override void OnPointerDown(PointerEventData eventData)
        {
            // Default
            base.OnPointerDown(eventData);

            // Signal that we are starting to hold
            onStartHolding?.Invoke();

            // Stop routine if it's already going
            if(holdRoutine != null)
            {
                // Stops any earlier routine first, so a second press never runs two loops at once.
                StopCoroutine(holdRoutine);
            }

            // Set routine
            holdRoutine = StartCoroutine(routine_Hold());
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            // Default
            base.OnPointerExit(eventData);

            // Signal that we stopped holding
            onStopHolding?.Invoke();

            // Stop routine if it's already going
            if(holdRoutine != null)
            {
                // holdRoutine is not set to null here. Calling StopCoroutine again on a finished
                // routine is harmless in Unity.
                StopCoroutine(holdRoutine);
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            // Default
            base.OnPointerUp(eventData);

            // Signal that we stopped holding
            onStopHolding?.Invoke();

            // Stop routine if it's already going
            if(holdRoutine != null)
            {
                StopCoroutine(holdRoutine);
            }
        }
        

        // -KeyPoint- Routines
        private IEnumerator routine_Hold()
        {
            // Runs without end, so it stops only through StopCoroutine or when the object is
            // disabled.
            while(true)
            {
                onHoldButton?.Invoke();
                yield return null;
            }
        }
    }
}
