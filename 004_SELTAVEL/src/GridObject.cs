/*
 * Connects a placeable grid object's input, movement and colliders. Start sends a long hold to
 * GridObjectMovement, which passes the object to GridObjectPlacer. A single press is raised again
 * as onObjectPressed, and a double press turns the camera to the object's middle point. The static
 * helpers walk the inherited _instanceList to find the object covering a cell, mark occupied areas
 * in a GridAreaBlocker, or add collider-disable tokens to each listed object. The spawn and
 * despawn animations move and scale the middle-point anchor, so the root's grid-snapped position
 * is not touched.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class GridObject : TrackInstances<GridObject>
    {
        [Header("GridObject")]
        [SerializeField] private GridBuilding gridBuilding;
        [SerializeField] private GridObjectInput input;
        [SerializeField] private GridObjectMovement movement;
        [SerializeField] private ColliderObject[] colliderObjects;
        /// <summary>
        /// Each touchable takes one hijack token from the caller's group in Do_HijackInput.
        /// </summary>
        [SerializeField] private TouchableEvents[] touchableEvents;

        public GridBuilding GridBuilding => gridBuilding;
        public GridObjectMovement Movement => movement;
        public UnityEvent onObjectPressed { get; private set; } = new UnityEvent();

        protected virtual void Start()
        {
            input.onHold.AddListener(movement.Do_MoveGridObject);
            input.onPressed.AddListener(on_ObjectPressed);
            input.onDoublePressed.AddListener(on_DoublePressed);
        }

        public void Do_DisableCollider(ref ActionTokenGroup tokenGroup)
        {
            // An unassigned array leaves the caller's group unchanged.
            if (colliderObjects == null) return;

            foreach(var colliderObject in colliderObjects)
            {
                colliderObject.disableTokenKeeper.Do_AddToken(ref tokenGroup);
            }
        }

        public void Do_HijackInput(HijackTokenGroup<ITouchable> tokenGroup)
        {
            if (touchableEvents == null) return;

            for (int i = 0; i < touchableEvents.Length; i++)
            {
                touchableEvents[i].hijackTokenKeeper.Do_AddToken(tokenGroup);
            }
        }

        [NaughtyAttributes.Button("Spawn animation", NaughtyAttributes.EButtonEnableMode.Editor)]
        public void Do_SpawnAnimation()
        {
            // Editor preview: it plays the despawn, then 0.2 s after that finishes it plays the
            // spawn with no completion callback.
            Do_DespawnAnimation(() => StartCoroutine(Coroutines.InvokeAction(0.2f, () => Do_SpawnAnimation(null))));
        }

        public void Do_DespawnAnimation(System.Action onComplete)
        {
            // The local named transform is the anchor's transform, not this component's, and it
            // hides the inherited property inside this method.
            var transform = Movement.Get_MiddlePoint();
            var position = transform.localPosition;
            // Over 0.5 s the anchor flattens from (1,1,1) to (1,0,1) and sinks to y = -1, keeping
            // its x and z. onComplete runs when both blocks end.
            StartCoroutine(Coroutines.RoutineBlocksLerp(0.5f, EaseType.QuintOut, CalculateType.SmoothDamp, onComplete,
                new Vector3RoutineBlock(v3 => transform.localScale = v3, Vector3.one, new Vector3(1, 0, 1)),
                new Vector3RoutineBlock(v3 => transform.localPosition = v3, position, new Vector3(position.x, -1, position.z))));
        }
        public void Do_SpawnAnimation(System.Action onComplete)
        {
            var transform = Movement.Get_MiddlePoint();
            var position = transform.localPosition;
            // The steps run in order. Over 0.4 s the anchor grows from flat (1,0,1) to stretched
            // (0.8,1.2,0.8) while it rises from y = -1 to 2. It then drops to y = 0 in 0.1 s,
            // squashes to (1.05,0.8,1.05) in 0.1 s and settles to (1,1,1) in 0.2 s.
            Coroutines.RoutineQueue(0f, onComplete, 
                Coroutines.RoutineBlocksLerp(0.4f, EaseType.QuartOut, CalculateType.SmootherStep, null, 
                    new Vector3RoutineBlock(v3 => transform.localScale = v3, new Vector3(1, 0, 1), new Vector3(0.8f, 1.2f, 0.8f)), 
                    new Vector3RoutineBlock(v3 => transform.localPosition = v3, new Vector3(position.x, -1, position.z), new Vector3(position.x, 2, position.z))),
                
                Coroutines.LocalPositionLerp(transform, new Vector3(position.x, 2, position.z), new Vector3(position.x, 0, position.z), 0.1f, EaseType.QuintOut, CalculateType.SmoothDamp),
                Coroutines.LocalScaleLerp(transform, new Vector3(0.8f, 1.2f, 0.8f), new Vector3(1.05f, 0.8f, 1.05f), 0.1f, EaseType.QuartOut, CalculateType.SmoothDamp),
                Coroutines.LocalScaleLerp(transform, new Vector3(1.05f, 0.8f, 1.05f), Vector3.one, 0.2f, EaseType.QuadOut, CalculateType.SmoothDamp)
                );
        }

        protected virtual void on_ObjectPressed()
        {
            onObjectPressed?.Invoke();
        }

        protected virtual void on_DoublePressed()
        {
            // Frames the anchor with a zoom value of 0.8 over 1 s.
            Singleton<CameraControls>.Instance.Do_LookAtTransform(Movement.Get_MiddlePoint(), 0.8f, 1f, EaseType.QuadOut, CalculateType.SmoothDamp);
        }

        /// <summary>
        /// Returns the first listed object whose area contains the cell, so where areas overlap the
        /// list order decides. gridObject is null when no area matches.
        /// </summary>
        public static bool Get_GridObjectAtPosition(Vector2Int gridPosition, out GridObject gridObject)
        {
            for (int i = 0; i < _instanceList.Count; i++)
            {
                if (_instanceList[i].Movement.Get_GridArea().Get_IsPointWithinThisArea(gridPosition))
                {
                    gridObject = _instanceList[i];
                    return true;
                }
            }
            gridObject = null;
            return false;
        }

        /// <summary>
        /// Blocks the area of each listed object that is active and not excluded. With
        /// forPathfinding true, only objects whose movement has blockMovement set are blocked. The
        /// blocker is created on the shared grid when null and passed by ref so the caller keeps
        /// it. The result is always true.
        /// </summary>
        public static bool Get_BlockedMask(bool forPathfinding, ref GridAreaBlocker blocker, params GridObject[] toExclude)
        {
            if (blocker == null)
            {
                blocker = new GridAreaBlocker(Singleton<GridManager>.Instance.Grid);
            }

            var exclusionList = new System.Collections.Generic.List<GridObject>(toExclude);

            for (int i = 0; i < _instanceList.Count; i++)
            {
                // An object whose own GameObject is inactive never blocks.
                if (!_instanceList[i].gameObject.activeSelf) continue;

                if (!exclusionList.Contains(_instanceList[i]))
                {
                    if (!forPathfinding || _instanceList[i].Movement.Get_BlockMovement())
                    {
                        blocker.Do_BlockAreas(_instanceList[i].Movement.Get_GridArea());
                    }                   
                }
            }

            return true;
        }

        public static void Do_DisableColliders(ref ActionTokenGroup tokenGroup)
        {
            // Creating the group here lets all objects add to one group that the caller can later
            // return as a whole.
            if (tokenGroup == null)
            {
                tokenGroup = new ActionTokenGroup();
            }

            foreach (var gridObject in _instanceList)
            {
                gridObject.Do_DisableCollider(ref tokenGroup);
            }
        }
        
    }
}
