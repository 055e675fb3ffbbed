/*
 * Drives a layered camera rig: a Y rotation, a clamped ground position in x/z and a zoom distance
 * along the zoom transform's local z, each kept in fields and written to the transforms by
 * do_SetTransformValues. Input handlers feed drag and zoom deltas and queue the latest ten of
 * each. When the input phase returns to Idle, the queues are averaged into a momentum that fades
 * out over time. Look-at and tracking coroutines move the camera toward a transform, and later
 * input can cut them short once tracking has begun. Static events report position, distance and
 * rotation changes to listeners.
 */
using System.Collections;
using System.Collections.Generic;
using MHUtils;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    /// <summary>
    /// Order -1 runs this Awake before components at default order, such as InputManager, whose own
    /// Awake already calls into this instance through Singleton&lt;CameraControls&gt;.Instance.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class CameraControls : Singleton<CameraControls>
    {
        #region [ SERIALIZED VARIABLES ]

        /// <summary>
        /// When true, every On_Input handler returns at once, which also skips the initial zoom
        /// applied in Start.
        /// </summary>
        [SerializeField] private bool ignoreInput = false;

        [Space]
        [SerializeField] private Camera camera;

        [SerializeField] private Transform rotateTransform;
        [SerializeField] private Transform tiltTransform;
        [SerializeField] private Transform dragTransform;
        [SerializeField] private Transform zoomTransform;

        #endregion

        #region [ PUBLIC VARIABLES ]

        /// <summary>
        /// Static, so listeners subscribe without needing a reference to the instance.
        /// </summary>
        public static UnityEvent<Vector2> onPositionChange { get; private set; } = new UnityEvent<Vector2>();
        public static UnityEvent<float> onDistanceChange { get; private set; } = new UnityEvent<float>();
        public static UnityEvent<float> onRotationChange { get; private set; } = new UnityEvent<float>();
        /// <summary>
        /// Base yaw: rotation index r maps to -45 + 90·r degrees, so indices 0 to 3 give -45, 45,
        /// 135 and 225.
        /// </summary>
        public const float cameraAngleOffset = -45;
        [Space]
        [SerializeField] private AnimationCurve zoomCurve;
        /// <summary>
        /// Distances are negative local z offsets of the zoom transform: -15 is the nearest and
        /// -150 the farthest.
        /// </summary>
        private float cameraDistance;
        public const float cameraMinDistance = -15;
        public const float cameraMaxDistance = -150;
        #endregion

        #region [ PRIVATE VARIABLES ]

        /// <summary>
        /// While it holds tokens, momentum is not started; any token change stops a running
        /// momentum and drops the queued drag deltas.
        /// </summary>
        public ActionTokenKeeper disableDragMomentum { get; private set; }

        private Vector2 cameraPosition = new Vector2(-7, -18);
        /// <summary>
        /// Inclusive bounds applied in do_SetTransformValues, so every path that writes the
        /// transforms clamps the position to ±50 on both axes.
        /// </summary>
        private readonly Vector2 cameraMinPosition = new Vector2(-50, -50);
        private readonly Vector2 cameraMaxPosition = new Vector2(50, 50);
        /// <summary>
        /// Normalized zoom in [0,1], mapped through zoomCurve; with a curve mapping 0→0 and 1→1, 0
        /// gives cameraMaxDistance and 1 gives cameraMinDistance.
        /// </summary>
        private float zoomPercentage = 0.6f;
        private Coroutine momentumRoutine;
        /// <summary>
        /// Both queues hold at most the ten most recent deltas, and they are averaged, not summed,
        /// when momentum starts.
        /// </summary>
        private Queue<Vector2> dragMomentumQueue = new Queue<Vector2>();
        private Queue<float> zoomMomentumQueue = new Queue<float>();
        /// <summary>
        /// Time argument passed to the momentum Lerp coroutine.
        /// </summary>
        private const float dragMomentumTime = 2;

        private Coroutine lookingRoutine;
        /// <summary>
        /// True only while following a transform after arrival; during that time drag or zoom input
        /// stops the following.
        /// </summary>
        private bool canInteruptLooking;

        /// <summary>
        /// Quarter-turn index from 0 to 3, not degrees.
        /// </summary>
        private int cameraRotation;
        private Coroutine rotateRoutine;

        #endregion

        #region [ UNITY METHODS ]

        protected override void Awake()
        {
            base.Awake();

            disableDragMomentum = new ActionTokenKeeper(on_DisableDragMomentumTokenChange);
        }
        private void Start()
        {
            // Snaps to index 0 (-45 degrees), then applies the serialized zoomPercentage through a
            // zero zoom step, which computes cameraDistance and writes the transforms.
            do_SetRotation(0, true);
            On_InputZoom(0, false);
        }

        #endregion

        #region [ GET / SET ]

        public float Get_CameraDistance()
        {
            return cameraDistance;
        }

        public float Get_ZoomPercentage()
        {
            return zoomPercentage;
        }

        public Vector2 Get_CameraPosition()
        {
            return cameraPosition;
        }

        public int Get_CameraRotation()
        {
            return cameraRotation;
        }

        /// <summary>
        /// Live yaw, which differs from cameraRotation while a turn is animating.
        /// </summary>
        public float Get_CameraEulerAngle()
        {
            return rotateTransform.localEulerAngles.y;
        }

        public Vector3 Get_ActualCameraPosition()
        {
            return camera.transform.position;
        }

        public float Get_ZoomDistance(float zoomPercentage)
        {
            // Example: if zoomCurve returns 0.5, Lerp(-150, -15, 0.5) gives -82.5; curve outputs
            // outside [0,1] are clamped by Mathf.Lerp.
            return Mathf.Lerp(cameraMaxDistance, cameraMinDistance, zoomCurve.Evaluate(zoomPercentage));
        }

        #endregion

        #region [ PUBLIC METHODS ]

        /// <summary>
        /// Applies position, zoom and rotation without animation; the position event carries the
        /// position argument as passed.
        /// </summary>
        public void Do_SetCamera(Vector2 position, float zoomPercentage, int rotation)
        {
            this.cameraPosition = position;
            this.zoomPercentage = zoomPercentage;
            this.cameraDistance = Get_ZoomDistance(zoomPercentage);

            do_SetTransformValues();

            do_SetRotation(rotation, true);

            onDistanceChange?.Invoke(cameraDistance);
            onPositionChange?.Invoke(position);
        }

        /// <summary>
        /// Centres on the transform's x/z and optionally sets zoom; do_Zoom(0) writes the
        /// transforms but raises only onDistanceChange. A running look or track routine is not
        /// stopped here.
        /// </summary>
        public void Do_SnapFocus(Transform transform, float? zoomPercentage)
        {
            cameraPosition = new Vector2(transform.position.x, transform.position.z);

            if (zoomPercentage.HasValue)
            {
                this.zoomPercentage = zoomPercentage.Value;
            }

            do_Zoom(0);
        }

        public void Do_SnapRotation(int rotation)
        {
            // Queued drag deltas were rotated for the old yaw, so they are dropped before
            // snapping.
            dragMomentumQueue.Clear();
            do_SetRotation(rotation, true);
        }

        /// <summary>
        /// Interpolates position and zoom toward the target, re-reading the target's position each
        /// step so a moving target is followed. Speed is max(distance·0.05, |zoom change|·10),
        /// capped at 1.5 and then multiplied: 20 units away with no zoom change gives 1, and 40
        /// units gives 2, capped to 1.5. Both momentum queues are emptied so that releasing input
        /// does not push the camera off course.
        /// </summary>
        public void Do_LookAtTransform(Transform transform, float? zoomPercentage, float speedMultiplier = 1, EaseType moveEaseType = EaseType.In, CalculateType moveCalcType = CalculateType.Quadratic, System.Action reachedTransformCallback = null)
        {
            if (lookingRoutine != null)
            {
                this.StopCoroutine(lookingRoutine);
            }

            // Input cannot interrupt the approach; only Do_TrackTransform re-enables interruption
            // after arrival.
            canInteruptLooking = false;

            Vector2 startPosition = cameraPosition;
            float startZoom = this.zoomPercentage;
            float endZoom = zoomPercentage ?? startZoom;

            float speed = Mathf.Max(Vector2.Distance(startPosition, new Vector2(transform.position.x, transform.position.z)) * 0.05f, Mathf.Abs(endZoom - startZoom) * 10);
            speed = Mathf.Min(speed, 1.5f);
            speed *= speedMultiplier;

            Coroutines.CalcMethod calcMethod = FrankMath.CalcMethod(moveEaseType, moveCalcType);

            dragMomentumQueue.Clear();
            zoomMomentumQueue.Clear();

            lookingRoutine = StartCoroutine(Coroutines.Lerp(
                l =>
                {
                    cameraPosition = Vector2.Lerp(
                        startPosition,
                        new Vector2(transform.position.x, transform.position.z),
                        calcMethod(l));

                    this.zoomPercentage = Mathf.Lerp(
                        startZoom,
                        endZoom,
                        calcMethod(l));

                    // A zero step reuses do_Zoom to recompute the distance and write both position
                    // and zoom to the transforms.
                    do_Zoom(0);
                },
                speed,
                onComplete: reachedTransformCallback));
        }

        /// <summary>
        /// Approaches first, then follows every frame until the transform is destroyed,
        /// Do_StopLooking is called, or drag or zoom input arrives.
        /// </summary>
        public void Do_TrackTransform(Transform transform, float? zoomPercentage)
        {
            Do_LookAtTransform(
                transform,
                zoomPercentage,
                reachedTransformCallback: () =>
                {
                    canInteruptLooking = true;
                    lookingRoutine = StartCoroutine(routine_TrackTransform(transform));
                });
        }

        public void Do_StopLooking()
        {
            if (lookingRoutine != null)
            {
                this.StopCoroutine(lookingRoutine);
            }

            canInteruptLooking = false;
        }

        public void Do_ClearDragMomentum()
        {
            dragMomentumQueue.Clear();
        }

        /// <summary>
        /// Any phase change stops momentum; only a return to Idle with queued deltas starts new
        /// momentum, so a fresh touch halts the coast.
        /// </summary>
        public void On_InputPhaseChange(InputManager.InputPhase phase)
        {
            if (ignoreInput)
            {
                return;
            }

            if (momentumRoutine != null)
            {
                this.StopCoroutine(momentumRoutine);
            }

            if (phase == InputManager.InputPhase.Idle)
            {
                if (dragMomentumQueue.Count != 0 || zoomMomentumQueue.Count != 0)
                {
                    do_PlayMomentumRoutine();
                }
            }
        }

        /// <summary>
        /// Scales x by 0.75 and y by 0.55, then rotates by the current yaw so that screen drag maps
        /// to world x/z; at yaw 0, a delta of (0.1, 0.1) becomes (0.075, 0.055).
        /// </summary>
        public void On_InputDrag(Vector2 dragDelta, bool addToMomentumQueue)
        {
            if (ignoreInput)
            {
                return;
            }

            if (canInteruptLooking)
            {
                Do_StopLooking();
            }

            dragDelta *= new Vector2(.75f, .55f);

            var rotatedDragDelta = Quaternion.Euler(new Vector3(0, rotateTransform.localEulerAngles.y, 0)) * new Vector3(dragDelta.x, 0, dragDelta.y);
            dragDelta = new Vector2(rotatedDragDelta.x, rotatedDragDelta.z);

            // Enqueued on every call; deltas older than the latest ten are discarded.
            dragMomentumQueue.Enqueue(dragDelta);

            while (dragMomentumQueue.Count > 10)
            {
                dragMomentumQueue.Dequeue();
            }

            do_Drag(dragDelta);
        }

        public void On_InputZoom(float zoomDelta, bool addToQueue)
        {
            if (ignoreInput)
            {
                return;
            }

            if (canInteruptLooking)
            {
                Do_StopLooking();
            }

            // Queues for momentum only when addToQueue is set, as for pinch but not for the wheel
            // or keys.
            if (addToQueue)
            {
                zoomMomentumQueue.Enqueue(zoomDelta);

                while (zoomMomentumQueue.Count > 10)
                {
                    zoomMomentumQueue.Dequeue();
                }
            }

            do_Zoom(zoomDelta);
        }

        #endregion

        #region [ DEBUG METHODS ]

        [NaughtyAttributes.Button("Turn camera", NaughtyAttributes.EButtonEnableMode.Always)]
        public void Do_TurnCamera()
        {
            dragMomentumQueue.Clear();

            // Cycles 0→1→2→3→0 with animation.
            do_SetRotation((cameraRotation == 3) ? 0 : cameraRotation + 1, false);
        }

        #endregion

        #region [ PRIVATE METHODS ]

        private void do_Drag(Vector2 dragDelta)
        {
            // Moves opposite to the delta, scaled by the zoom transform's world height, so the
            // same drag covers more ground when the camera sits higher.
            cameraPosition -= dragDelta * zoomTransform.position.y;

            do_SetTransformValues();

            onPositionChange?.Invoke(cameraPosition);
        }

        private void do_Zoom(float zoomDelta)
        {
            const float MAX_ZOOM = -135;

            // A delta of 135 spans the full 0..1 range; one wheel notch (5) adds 5/135 ≈ 0.037.
            zoomPercentage = Mathf.Clamp01(zoomPercentage + zoomDelta / Mathf.Abs(MAX_ZOOM));
            cameraDistance = Get_ZoomDistance(zoomPercentage);

            do_SetTransformValues();

            onDistanceChange?.Invoke(cameraDistance);
        }

        /// <summary>
        /// Stops any turn in progress and starts the new one from the current yaw; LerpAngle takes
        /// the shorter way, so going from 225 to -45 turns 90 degrees, not 270.
        /// </summary>
        private void do_SetRotation(int rotation, bool instant)
        {
            if (rotateRoutine != null)
            {
                this.StopCoroutine(rotateRoutine);
            }

            cameraRotation = rotation;

            float startAngle = rotateTransform.localEulerAngles.y;
            float endAngle = cameraAngleOffset + (rotation * 90);

            if (instant)
            {
                rotateTransform.localEulerAngles = new Vector3(0, endAngle, 0);
                // Reports the value Unity reads back, so -45 comes out as 315.
                onRotationChange?.Invoke(rotateTransform.localEulerAngles.y);
                return;
            }

            rotateRoutine = StartCoroutine(Coroutines.Lerp(l =>
            {
                rotateTransform.localEulerAngles = new Vector3(0, Mathf.LerpAngle(startAngle, endAngle, l), 0);
                onRotationChange?.Invoke(rotateTransform.localEulerAngles.y);
            },
                .5f,
                EaseType.In));
        }

        /// <summary>
        /// The only place cameraPosition is clamped; the drag transform keeps its own y.
        /// </summary>
        private void do_SetTransformValues()
        {
            cameraPosition = new Vector2(
                Mathf.Clamp(cameraPosition.x, cameraMinPosition.x, cameraMaxPosition.x),
                Mathf.Clamp(cameraPosition.y, cameraMinPosition.y, cameraMaxPosition.y));

            dragTransform.localPosition = new Vector3(
                cameraPosition.x,
                dragTransform.localPosition.y,
                cameraPosition.y);

            zoomTransform.localPosition = new Vector3(
                0,
                0,
                cameraDistance);
        }

        /// <summary>
        /// Averages each queue and empties it: drag deltas (0.01,0) and (0.03,0) give (0.02,0).
        /// Each step then applies Lerp(average, 0, l), so the per-step push fades to zero over
        /// dragMomentumTime.
        /// </summary>
        private void do_PlayMomentumRoutine()
        {
            if (disableDragMomentum.Get_HasTokens())
            {
                return;
            }

            if (momentumRoutine != null)
            {
                this.StopCoroutine(momentumRoutine);
            }

            Vector2 dragMomentum = Vector2.zero;

            int count = dragMomentumQueue.Count;

            while (dragMomentumQueue.Count != 0)
            {
                dragMomentum += dragMomentumQueue.Dequeue();
            }

            // Prevents dividing by zero when only zoom deltas were queued.
            if (count != 0)
            {
                dragMomentum /= count;
            }

            float zoomMomentum = 0;

            count = zoomMomentumQueue.Count;

            while (zoomMomentumQueue.Count != 0)
            {
                zoomMomentum += zoomMomentumQueue.Dequeue();
            }

            if (count != 0)
            {
                zoomMomentum /= count;
            }

            momentumRoutine = StartCoroutine(Coroutines.Lerp(l =>
            {
                do_Drag(Vector2.Lerp(dragMomentum, Vector2.zero, l));
                do_Zoom(Mathf.Lerp(zoomMomentum, 0, l));
            },
            dragMomentumTime,
            EaseType.Out,
            CalculateType.Polynomial));
        }

        private void on_DisableDragMomentumTokenChange(bool isDisabled)
        {
            // Runs on every token change, whether a token is added or removed; the zoom queue is
            // left as it is.
            if (momentumRoutine != null)
            {
                this.StopCoroutine(momentumRoutine);
            }
            dragMomentumQueue.Clear();
        }

        /// <summary>
        /// Unity's null check ends the loop once the target is destroyed; the position is snapped
        /// rather than interpolated, and zoom is left unchanged.
        /// </summary>
        private IEnumerator routine_TrackTransform(Transform transform)
        {
            while (true)
            {
                if (transform == null)
                {
                    break;
                }

                cameraPosition = new Vector2(transform.position.x, transform.position.z);
                do_SetTransformValues();

                yield return null;
            }
        }

        #endregion
    }
}
