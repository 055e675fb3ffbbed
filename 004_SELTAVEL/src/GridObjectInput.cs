/*
 * Turns raw touch callbacks into three gestures: a hold of at least 1 s, a single press, and a
 * double press within 0.25 s. A single press is delayed 0.25 s so that a second press can replace
 * it with a double press.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class GridObjectInput : MonoBehaviour, ITouchable
    {
        [SerializeField] private Transform middlePoint;
        [SerializeField] private TouchableEvents[] touchableEvents;
        [SerializeField] private float lookAtZoomPercentage;

        private float startTouchTime;
        private float lastPressTime;
        private bool cancelPress;
        /// <summary>
        /// Holds the pending delayed single press. A new touch stops it so it cannot fire while a
        /// double press is still possible.
        /// </summary>
        private Coroutine invokePressRoutine;

        public UnityEvent onHold { get; private set; } = new UnityEvent();
        public UnityEvent onPressed { get; private set; } = new UnityEvent();
        public UnityEvent onDoublePressed { get; private set; } = new UnityEvent();

        private void Start()
        {
            for (int i = 0; i < touchableEvents.Length; i++)
            {
                touchableEvents[i].Do_AddListeningForInterface(this);
            }
        }

        public void Input_OnStartTouch(Vector3 worldPosition)
        {
            if (invokePressRoutine != null)
            {
                StopCoroutine(invokePressRoutine);
            }
            startTouchTime = Time.time;
        }

        public void Input_OnHolding()
        {
            if (cancelPress) return;

            // Fires once per touch. cancelPress stays set, so later calls return early and the
            // release after a hold does not count as a press.
            if (Time.time - startTouchTime >= 1f)
            {
                cancelPress = true;
                on_ObjectHold();
            }
        }

        public void Input_OnPressed()
        {
            if (cancelPress)
            {
                cancelPress = false;
                return;
            }

            // Example: a press at 5.0 s stores 5.0 and schedules a single press for 5.25 s. A
            // touch at 5.1 s stops that, and a press at 5.2 s gives 0.2 < 0.25, so only the double
            // press fires. Setting lastPressTime to 0 stops a third quick press from counting as
            // another double press.
            if (Time.time - lastPressTime < 0.25f)
            {
                lastPressTime = 0;
                on_ObjectDoubleTap();
            }
            else
            {
                lastPressTime = Time.time;
                invokePressRoutine = StartCoroutine(Coroutines.InvokeAction(0.25f, () => on_ObjectPressed()));
            }
        }

        public void Input_OnEndTouch()
        {
            cancelPress = false;
        }

        protected virtual void on_ObjectHold()
        {
            onHold?.Invoke();
        }

        protected virtual void on_ObjectDoubleTap()
        {
            onDoublePressed?.Invoke();
        }

        protected virtual void on_ObjectPressed()
        {
            onPressed?.Invoke();
        }
    }
}
