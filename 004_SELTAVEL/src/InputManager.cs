/*
 * Polls the keyboard, mouse wheel, mouse button and touches each frame in a coroutine, tracking up
 * to two pointers (the mouse as finger -1) and sorting them into input phases. A single pointer
 * that lands on a TouchableEvents, found by UI raycast first and world raycast second, becomes a
 * touch that receives start, holding, end and press callbacks; otherwise, or once it moves too
 * far, it drags the camera. Two pointers form a pinch that zooms. Every phase change is forwarded
 * to CameraControls, and the disable token keeper switches to DISABLED, which ends the coroutine
 * until input is enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using MHUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class InputManager : Singleton<InputManager>
    {
        #region [ SERIALIZED VARIABLES ]

        [SerializeField] private Canvas inputCanvas;
        [SerializeField] private GraphicRaycaster graphicRaycaster;
        [SerializeField] private EventSystem eventSystem;
        [SerializeField] private Camera camera;

        #endregion

        #region [ PUBLIC VARIABLES ]

        /// <summary>
        /// DISABLED stops the update coroutine; any other phase keeps it running.
        /// </summary>
        public enum InputPhase
        {
            Idle,
            SingleTouch,
            SingleDrag,
            MultiTouch,
            DISABLED,
        }

        /// <summary>
        /// Keeps do_SetInputPhase from starting a second update coroutine.
        /// </summary>
        public bool isInputRoutinePlaying { get; private set; }
        /// <summary>
        /// Starts as DISABLED; Awake moves it to Idle, which starts the coroutine.
        /// </summary>
        public InputPhase currentInputPhase { get; private set; } = InputPhase.DISABLED;
        public ActionTokenKeeper disableTokenKeeper { get; private set; }

        /// <summary>
        /// Name for display, or "-" when nothing is being touched.
        /// </summary>
        public string CurrentTouchable
        {
            get
            {
                if (currentTouchable != null)
                {
                    return currentTouchable.name;
                }

                return "-";
            }
        }

        /// <summary>
        /// At most two, with the mouse counted as one finger.
        /// </summary>
        public int CurrentFingers
        {
            get
            {
                return currentFingerIDs.Count;
            }
        }
        #endregion

        #region [ PRIVATE VARIABLES ]

        /// <summary>
        /// Reused for each UI raycast and cleared first.
        /// </summary>
        private List<RaycastResult> graphicRaycastHitList = new List<RaycastResult>();

        private Coroutine inputRoutine;

        private TouchableEvents currentTouchable;
        private List<int> currentFingerIDs = new List<int>();

        /// <summary>
        /// Captured when a pointer is added; the SingleTouch drag threshold is measured from
        /// touchDownPosition.
        /// </summary>
        private float touchDownDistance;
        private Vector2 touchDownPosition;

        /// <summary>
        /// Average pointer position this frame and last frame; their difference is the drag delta.
        /// </summary>
        private Vector2 touchPosition;
        private Vector2 lastTouchPosition;

        /// <summary>
        /// Pinch distance this frame and last frame; their difference drives zoom.
        /// </summary>
        private float touchDistance;
        private float lastTouchDistance;
        
        /// <summary>
        /// Movement from the touch-down point beyond this turns a touch into a drag, for example
        /// 108 pixels on a 1080-pixel-high screen.
        /// </summary>
        private float maxDragDistance
        {
            get
            {
                return Screen.height * 0.1f;
            }
        }

        #endregion

        #region [ UNITY METHODS ]
        protected override void Awake()
        {
            base.Awake();

            // The mouse is read separately as finger -1, so touches simulated as mouse clicks
            // would be counted twice.
            Input.simulateMouseWithTouches = false;

            disableTokenKeeper = new ActionTokenKeeper(do_SetInputDisabled);

            // Must come after the token keeper is created; this also notifies CameraControls of
            // Idle.
            do_SetInputPhase(InputPhase.Idle);
        }

        #endregion

        #region [ PRIVATE METHODS ]

        /// <summary>
        /// Disabling ends the current touch without OnPressed and forgets all fingers; enabling
        /// acts only when the phase is DISABLED and returns to Idle with a clean state.
        /// </summary>
        private void do_SetInputDisabled(bool isDisabled)
        {
            if (isDisabled)
            {
                do_SetInputPhase(InputPhase.DISABLED);

                if (currentTouchable != null)
                {
                    currentTouchable.OnEndTouch();
                    currentTouchable = null;
                }

                currentFingerIDs.Clear();
            }
            else if (currentInputPhase == InputPhase.DISABLED)
            {
                do_SetInputPhase(InputPhase.Idle);
                currentTouchable = null;
                currentFingerIDs.Clear();
            }
        }

        private void do_SetInputPhase(InputPhase phase)
        {
            currentInputPhase = phase;

            // Every call, even to the same phase, reaches CameraControls, which stops camera
            // momentum and, for Idle, may start it again.
            Singleton<CameraControls>.Instance?.On_InputPhaseChange(phase);

            if (phase == InputPhase.DISABLED)
            {
                if (inputRoutine != null)
                {
                    isInputRoutinePlaying = false;
                    this.StopCoroutine(inputRoutine);
                }
            }
            else if (!isInputRoutinePlaying)
            {
                isInputRoutinePlaying = true;
                inputRoutine = StartCoroutine(routine_Update());
            }
        }

        /// <summary>
        /// Blocked means something was hit that has no TouchableEvents; Miss means nothing was hit.
        /// </summary>
        private enum RaycastOutcome
        {
            Miss,
            Blocked,
            Hit,
        }

        private RaycastOutcome do_GraphicRaycast(out TouchableEvents hitObject, out Vector3 hitWorldLocation)
        {
            graphicRaycastHitList.Clear();

            PointerEventData eventData = new PointerEventData(eventSystem);
            eventData.position = touchPosition;

            graphicRaycaster.Raycast(eventData, graphicRaycastHitList);

            // Only the first result is used, and a UI element without TouchableEvents returns
            // Blocked, which keeps callers from trying the world raycast.
            if (graphicRaycastHitList.Count != 0)
            {
                hitObject = graphicRaycastHitList[0].gameObject.GetComponent<TouchableEvents>();

                hitWorldLocation = graphicRaycastHitList[0].worldPosition;

                if (hitObject == null)
                {
                    return RaycastOutcome.Blocked;
                }

                return RaycastOutcome.Hit;
            }

            hitObject = null;
            hitWorldLocation = Vector3.zero;
            return RaycastOutcome.Miss;
        }

        private RaycastOutcome do_WorldRaycast(out TouchableEvents hitObject, out Vector3 hitWorldLocation)
        {
            // Uses the nearest collider under the pointer; a collider without TouchableEvents
            // counts as Blocked.
            if (Physics.Raycast(camera.ScreenPointToRay(touchPosition), out var hit))
            {
                hitObject = hit.collider.GetComponent<TouchableEvents>();
                hitWorldLocation = hit.point;

                if (hitObject == null)
                {
                    return RaycastOutcome.Blocked;
                }

                return RaycastOutcome.Hit;
            }

            hitObject = null;
            hitWorldLocation = Vector3.zero;
            return RaycastOutcome.Miss;
        }

        /// <summary>
        /// Builds a Touch for the left mouse button: Began on the press frame, Moved while held and
        /// Ended otherwise, so an idle mouse always reads Ended.
        /// </summary>
        private Touch get_MouseTouch()
        {
            return new Touch
            {
                fingerId = -1,
                phase = (Input.GetMouseButtonDown(0) ? TouchPhase.Began : (Input.GetMouseButton(0) ? TouchPhase.Moved : TouchPhase.Ended)),
                position = Input.mousePosition
            };
        }

        /// <summary>
        /// Finger -1 always resolves to the mouse and succeeds; other IDs succeed only while that
        /// touch is still reported this frame.
        /// </summary>
        private bool get_Touch(int fingerID, out Touch touch)
        {
            if (fingerID == -1)
            {
                touch = get_MouseTouch();
                return true;
            }

            for (int i = 0; i < Input.touchCount; i++)
            {
                touch = Input.GetTouch(i);
                if (touch.fingerId == fingerID)
                {
                    return true;
                }
            }

            touch = new Touch();
            return false;
        }

        /// <summary>
        /// Averages the tracked pointers that can be found: (100,200) and (300,400) give (200,300).
        /// Returns zero when none are found.
        /// </summary>
        private Vector2 get_TouchPosition()
        {
            Vector2 sum = Vector2.zero;

            int count = 0;

            for (int i = 0; i < currentFingerIDs.Count; i++)
            {
                if (get_Touch(currentFingerIDs[i], out var touch))
                {
                    sum += touch.position;
                    count++;
                }
            }

            return (count != 0) ? sum / count : sum;
        }

        /// <summary>
        /// Distance between the first two tracked fingers, or 0 with fewer than two.
        /// </summary>
        private float get_TouchDistance()
        {
            if (currentFingerIDs.Count >= 2)
            {
                get_Touch(currentFingerIDs[0], out var first);
                get_Touch(currentFingerIDs[1], out var second);

                return Vector2.Distance(first.position, second.position);
            }

            return 0;
        }

        /// <summary>
        /// Adds newly begun pointers until two are tracked, checking touches before the mouse. On
        /// any change, the reference values are reset to the new average, so the added pointer
        /// causes no jump in drag or pinch.
        /// </summary>
        private bool do_CheckTouchStarting()
        {
            bool changed = false;

            Touch touch;

            for (int i = 0; i < Input.touchCount; i++)
            {
                touch = Input.GetTouch(i);

                // Requires Began and not already tracked, so each finger is added only once.
                if (currentFingerIDs.Count < 2 && touch.phase == TouchPhase.Began && !currentFingerIDs.Contains(touch.fingerId))
                {
                    changed = true;

                    currentFingerIDs.Add(touch.fingerId);
                }
            }

            touch = get_MouseTouch();

            if (currentFingerIDs.Count < 2 && touch.phase == TouchPhase.Began && !currentFingerIDs.Contains(touch.fingerId))
            {
                changed = true;

                currentFingerIDs.Add(touch.fingerId);
            }

            if (changed)
            {
                lastTouchPosition = get_TouchPosition();
                touchDownDistance = get_TouchDistance();
                touchDownPosition = lastTouchPosition;

                lastTouchDistance = touchDownDistance;

                touchPosition = lastTouchPosition;

                // With one pointer, the UI raycast decides first and the world raycast runs only
                // when the UI misses; a Blocked result in either gives SingleDrag.
                if (currentFingerIDs.Count == 1)
                {

                    if (do_GraphicRaycast(out var hitObject, out var hitLocation) != RaycastOutcome.Miss)
                    {
                        if (hitObject != null)
                        {
                            
                            currentTouchable = hitObject;
                            currentTouchable.OnStartTouch(hitLocation);

                            // OnStartTouch may disable input; if so, the DISABLED phase is kept
                            // rather than overwritten.
                            if (currentInputPhase == InputPhase.DISABLED)
                            {
                                return changed;
                            }

                            do_SetInputPhase(InputPhase.SingleTouch);
                        }
                        else 
                        {
                            do_SetInputPhase(InputPhase.SingleDrag);
                        }
                    }
                    else if (do_WorldRaycast(out hitObject, out hitLocation) != RaycastOutcome.Miss)
                    {
                        if (hitObject != null)
                        {
                            currentTouchable = hitObject;
                            currentTouchable.OnStartTouch(hitLocation);

                            if (currentInputPhase == InputPhase.DISABLED)
                            {
                                return changed;
                            }

                            do_SetInputPhase(InputPhase.SingleTouch);
                        }
                        else
                        {
                            do_SetInputPhase(InputPhase.SingleDrag);
                        }
                    }
                    else
                    {
                        do_SetInputPhase(InputPhase.SingleDrag);
                    }
                }
                else
                {
                    // A second pointer cancels any touch on a touchable without a press.
                    do_SetInputPhase(InputPhase.MultiTouch);

                    if (currentTouchable != null)
                    {
                        currentTouchable.OnEndTouch();
                        currentTouchable = null;
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Removes pointers that ended, were canceled or are no longer reported, and every pointer
        /// while DISABLED; i-- keeps the index on the next entry after RemoveAt.
        /// </summary>
        private bool do_CheckTouchEnding()
        {
            bool changed = false;

            for (int i = 0; i < currentFingerIDs.Count; i++)
            {
                if (get_Touch(currentFingerIDs[i], out var touch))
                {
                    if (currentInputPhase == InputPhase.DISABLED || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        changed = true;

                        currentFingerIDs.RemoveAt(i);

                        i--;
                    }
                }
                else
                {
                    changed = true;

                    currentFingerIDs.RemoveAt(i);

                    i--;
                }
            }

            if (changed)
            {
                // Resets the last values to the remaining pointers so the next delta starts from
                // them.
                lastTouchPosition = get_TouchPosition();
                lastTouchDistance = get_TouchDistance();

                if (currentFingerIDs.Count == 0)
                {
                    if (currentTouchable != null)
                    {
                        currentTouchable.OnEndTouch();

                        // OnPressed fires only if the pointer stayed a touch until release; a
                        // pointer that became a drag or pinch only gets OnEndTouch.
                        if (currentInputPhase == InputPhase.SingleTouch)
                        {
                            currentTouchable.OnPressed();
                        }

                        currentTouchable = null;
                    }

                    if (currentInputPhase == InputPhase.DISABLED)
                    {
                        return changed;
                    }

                    do_SetInputPhase(InputPhase.Idle);
                }
                else if (currentFingerIDs.Count == 1)
                {
                    do_SetInputPhase(InputPhase.SingleDrag);
                }
            }

            return changed;
        }

        /// <summary>
        /// While touching, raycasts again each frame: sliding off the touchable, onto nothing or
        /// onto another object, ends the touch and switches to dragging. If no touch is held and a
        /// touchable is found under the pointer, a touch starts. OnHolding runs on every frame a
        /// touch continues.
        /// </summary>
        private void do_CheckTouchable()
        {
            if (currentInputPhase != InputPhase.SingleTouch)
            {
                return;
            }

            // A Blocked UI result leaves hitObject null without trying the world raycast.
            if (do_GraphicRaycast(out var hitObject, out var hitLocation) == RaycastOutcome.Miss)
            {
                do_WorldRaycast(out hitObject, out hitLocation);
            }

            if (currentTouchable != null)
            {
                if (currentTouchable != hitObject)
                {
                    currentTouchable.OnEndTouch();
                    currentTouchable = null;
                    do_SetInputPhase(InputPhase.SingleDrag);
                }
            }
            else if (hitObject != null)
            {
                currentTouchable = hitObject;
                currentTouchable.OnStartTouch(hitLocation);
            }

            if (currentTouchable != null)
            {
                currentTouchable.OnHolding();
            }
        }

        private void do_CheckDrag()
        {
            // Sends the frame's pointer movement to the camera in all active phases, touch
            // included, so the camera moves slightly before the drag threshold is passed.
            if (currentInputPhase != InputPhase.SingleTouch &&
                currentInputPhase != InputPhase.SingleDrag &&
                currentInputPhase != InputPhase.MultiTouch)
            {
                return;
            }
            // Past maxDragDistance from touch-down, the touch ends without a press and becomes a
            // drag.
            if (currentInputPhase == InputPhase.SingleTouch && currentTouchable != null && Vector2.Distance(touchDownPosition, touchPosition) > maxDragDistance)
            {
                    currentTouchable.OnEndTouch();
                    currentTouchable = null;
                    do_SetInputPhase(InputPhase.SingleDrag);
 
            }

            var dragDelta = touchPosition - lastTouchPosition;

            // Converts pixels to viewport units: (96,54) on a full-screen 1920×1080 camera gives
            // (0.05,0.05).
            var viewportDelta = camera.ScreenToViewportPoint(dragDelta);

            Singleton<CameraControls>.Instance.On_InputDrag(viewportDelta, true);
        }

        private void do_CheckZoom()
        {
            // The wheel is used only while the mouse lies within the screen resolution's bounds,
            // at 5 zoom units per notch and without momentum; returning skips the pinch for that
            // frame.
            if (Input.mouseScrollDelta.y != 0 &&
                Input.mousePosition.x >= 0 &&
                Input.mousePosition.y >= 0 &&
                Input.mousePosition.x <= Screen.currentResolution.width &&
                Input.mousePosition.y <= Screen.currentResolution.height)
            {
                touchDownDistance = touchDistance;

                Singleton<CameraControls>.Instance.On_InputZoom(5 * Input.mouseScrollDelta.y, false);

                return;
            }

            if (currentInputPhase == InputPhase.MultiTouch)
            {
                // Pinch change in pixels, divided by screen height and multiplied by 50: spreading
                // the fingers 108 pixels on a 1080-pixel-high screen gives 5. It is queued for
                // momentum.
                var zoomDelta = touchDistance - lastTouchDistance;

                Singleton<CameraControls>.Instance.On_InputZoom(zoomDelta / Screen.currentResolution.height * 50, true);
            }
        }

        /// <summary>
        /// Signs are inverted because CameraControls subtracts drag deltas. The vector is
        /// normalized so diagonals are not faster, then scaled per frame to 1 unit per second with
        /// Left Shift held and 0.5 otherwise.
        /// </summary>
        private void do_CheckKeyboardDrag()
        {
            var dragDelta = new Vector2();

            if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
            {
                dragDelta.y -= 1;
            }

            if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
            {
                dragDelta.y += 1;
            }

            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
            {
                dragDelta.x -= 1;
            }

            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
            {
                dragDelta.x += 1;
            }

            if (dragDelta.x == 0 && dragDelta.y == 0)
            {
                return;
            }

            dragDelta.Normalize();

            dragDelta *= Time.deltaTime * (Input.GetKey(KeyCode.LeftShift) ? 1f : .5f);
            
            var viewportDelta = camera.ScreenToViewportPoint(dragDelta);

            Singleton<CameraControls>.Instance.On_InputDrag(dragDelta, false);

            // Momentum is cleared right after, so key movement stops on release instead of
            // coasting.
            Singleton<CameraControls>.Instance.Do_ClearDragMomentum();
        }

        /// <summary>
        /// Reacts on key-down only, one step of 15 per press, which is 15/135 ≈ 0.11 of the zoom
        /// range; zoom-in and zoom-out keys pressed together cancel out.
        /// </summary>
        private void do_CheckKeyboardZoom()
        {
            float zoomDelta = 0;

            if (Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus) || Input.GetKeyDown(KeyCode.Equals))
            {
                zoomDelta++;
            }

            if (Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                zoomDelta--;
            }

            if (zoomDelta == 0)
            {
                return;
            }

            Singleton<CameraControls>.Instance.On_InputZoom(15 * zoomDelta, false);
        }

        private void do_CheckKeyboardOtherInput()
        {
            // R starts an animated quarter turn.
            if (Input.GetKeyDown(KeyCode.R))
            {
                Singleton<CameraControls>.Instance.Do_TurnCamera();
            }
        }

        #endregion

        #region [ ROUTINES ]

        /// <summary>
        /// Order matters. Ended pointers are removed before new ones are added, freeing slots under
        /// the limit of two, and position and distance are read once the pointer set is settled.
        /// The last values are stored at the end so the next frame's delta covers one frame. After
        /// a pointer change, that frame's delta is zero because the reset last values equal the
        /// current ones.
        /// </summary>
        private IEnumerator routine_Update()
        {
            isInputRoutinePlaying = true;

            while (true)
            {
                // Exits when disabled; do_SetInputPhase restarts the coroutine later.
                if (currentInputPhase == InputPhase.DISABLED)
                {
                    break;
                }

                do_CheckKeyboardDrag();
                do_CheckKeyboardZoom();
                do_CheckKeyboardOtherInput();

                do_CheckTouchEnding();
                do_CheckTouchStarting();

                touchPosition = get_TouchPosition();
                touchDistance = get_TouchDistance();

                do_CheckTouchable();

                do_CheckDrag();
                do_CheckZoom();

                lastTouchPosition = touchPosition;
                lastTouchDistance = touchDistance;

                yield return null;
            }

            isInputRoutinePlaying = false;
        }
        #endregion
    }
}
