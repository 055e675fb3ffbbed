/*
 * Scene object for a character: it moves it cell by cell along grid paths, eases its yaw toward
 * points, shows its exclamation icon and forwards taps to one press callback. Coroutines are kept
 * in one slot per RoutineType. Starting a routine stops the previous routine of the same type
 * only, so a new path cancels the current walk while a turn runs alongside it. Subclasses change
 * speeds, turn pausing and path penalties through the virtual getters, and react through the on_
 * hooks. Every live instance is listed by TrackInstances, which is how Do_DisableColliders reaches
 * them all.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;
using MHUtils;
using System.Collections.Generic;

namespace SELTAVEL
{
    public class CharacterModel : TrackInstances<CharacterModel>, ITouchable, IAddressable, IDestructable
    {
        /// <summary>
        /// Seconds per cell at StaticTimeMultiplier 1.
        /// </summary>
        private const float moveTimePerTile = 0.5f;
        /// <summary>
        /// Seconds per degree: a 180° turn takes 180 / 300 = 0.6 s.
        /// </summary>
        private const float turnTimePerAngle = 1f / 300f;

        #region Model
        [Header("Character model")]
        [SerializeField] private string prefabKey;
        [SerializeField] private Texture2D characterPortrait;


        [SerializeField, Space] private GameObject modelAnchor;
        public bool IsVisible => modelAnchor.activeSelf;
        #endregion

        #region Collider
        [SerializeField] private ColliderObject colliderObject;
        [SerializeField] private TouchableEvents touchableEvents;
        [SerializeField] protected ExclemationIcon exclemationIcon;
        #endregion

        #region Properties
        /// <summary>
        /// Tracks whether the collider's GameObject is active, which Do_SetInteractable switches
        /// through colliderObject.Do_SetEnabled.
        /// </summary>
        public bool IsInteractable => colliderObject.gameObject.activeSelf;

        public string Get_PrefabKey()
        {
            return prefabKey;
        }

        public Texture2D CharacterPortrait => characterPortrait;
        #endregion

        protected virtual void Awake()
        {
            // Resetting at start clears the icon and reports a final stop, so subclasses begin in
            // their idle state before this registers as the touch listener.
            Do_ResetCharacter();
            touchableEvents.Do_AddListeningForInterface(this);
        }

        #region API
        private Action onPressed;
        public void Do_SetOnPressed(Action onPressed)
        {
            this.onPressed = onPressed;
        }

        /// <summary>
        /// Stops every stored routine where it stands, leaving position and rotation mid-step, then
        /// calls on_MoveEnd(true) as if the character had arrived.
        /// </summary>
        public virtual void Do_ResetCharacter()
        {
            exclemationIcon.Do_SetExclemationState(ExclemationState.NONE);
            do_StopAllRoutines();
            on_MoveEnd(true);
        }

        public void Do_SetExclemationState(ExclemationState state)
        {
            exclemationIcon.Do_SetExclemationState(state);
        }

        public void Do_SetVisible(bool visible)
        {
            modelAnchor.SetActive(visible);
        }

        public void Do_SelfDestruct()
        {
            do_StopAllRoutines();
            Destroy(gameObject);
        }

        public void Do_DisableCollider(ref ActionTokenGroup tokenGroup)
        {
            // A model without a collider is skipped, so the group gets no token from it.
            if (colliderObject == null)
            {
                return;
            }
            colliderObject.disableTokenKeeper.Do_AddToken(ref tokenGroup);
        }
        /// <summary>
        /// Creates the group when none is passed, so one group collects a token from every tracked
        /// model.
        /// </summary>
        public static void Do_DisableColliders(ref ActionTokenGroup tokenGroup)
        {
            if (tokenGroup == null)
            {
                tokenGroup = new ActionTokenGroup();
            }

            for (int i = 0; i < _instanceList.Count; i++)
            {
                _instanceList[i].Do_DisableCollider(ref tokenGroup);
            }
        }
        #endregion

        #region Movement
        public enum RoutineType
        {
            Behaviour = 0,
            Movement = 1,
            Turning = 2,
        }
        /// <summary>
        /// Indexed by the RoutineType value, so the length 3 matches the three enum members.
        /// </summary>
        private Coroutine[] routines = new Coroutine[3];

        #region Grid
        public Vector2Int Get_GridPosition()
        {
            return Singleton<GridManager>.Instance.Get_WorldPositionToGridPosition(transform.position);
        }
        public void Do_SnapToGridPosition(Vector2Int gridPosition)
        {
            transform.position = Singleton<GridManager>.Instance.Get_GridPositionToWorldPosition(gridPosition, true);
        }
        public void Do_SnapToPath(IEnumerable<Vector2Int> path)
        {
            if (FrankUtility.Get_IsEmptyCollection(path))
            {
                return;
            }
            Vector2Int firstPosition = path.First();
            Do_SnapToGridPosition(firstPosition);
        }
        #endregion

        #region Paths
        public void Do_FindAndFollowPath(Action onComplete, Action onError, params Vector2Int[] toPositions)
        {
            // The pathfinder's result goes straight to Do_FollowPath. An empty result calls
            // onError instead of onComplete.
            Do_FindPath(path =>
            {
                Do_FollowPath(path, onComplete);
            }, onError, toPositions);
        }

        public void Do_FindPath(Action<IEnumerable<PathNode>> onComplete, Action onError = null, params Vector2Int[] toPositions)
        {
            // The search starts at the current grid cell and may end at any of toPositions.
            Singleton<PathFinding>.Instance.Do_FindPath(path =>
            {
                if (FrankUtility.Get_IsEmptyCollection(path))
                {
                    onError?.Invoke();
                    return;
                }
                onComplete?.Invoke(path);
            }, get_InvertMovementPenalties(), Get_GridPosition(), toPositions);
        }

        public void Do_FollowPath(IEnumerable<PathNode> nodes, Action onComplete)
        {
            IEnumerable<Vector2Int> path = get_PathFromNodes(nodes);
            Do_FollowPath(path, onComplete);
        }

        public void Do_FollowPath(IEnumerable<Vector2Int> path, Action onComplete)
        {
            // Play routine
            Do_PlayRoutine(RoutineType.Movement, routine_FollowPath(path, onComplete));
        }
        #endregion

        #region Turn
        /// <summary>
        /// Rotates to face the character toward a position in world space
        /// </summary>
        public float Do_Turn(Vector3 lookAt, Action onComplete = null)
        {
            // LookAt sets the final rotation only so the target yaw can be read. The routine then
            // animates from startAngle and writes only y, which resets any pitch or roll LookAt
            // added. For example, from 350° to 10°, DeltaAngle gives 20, so the turn takes 20 /
            // 300 ≈ 0.067 s. At zero delta the loop is skipped and onComplete runs at once.
            float startAngle = transform.localEulerAngles.y;

            transform.LookAt(lookAt);

            float endAngle = transform.localEulerAngles.y;

            float angleDelta = Mathf.DeltaAngle(startAngle, endAngle);
            float turnTime = Mathf.Abs(angleDelta) * get_MoveTimePerAngle();
            IEnumerator routine = routine_Turn(startAngle, endAngle, angleDelta, turnTime, onComplete);
            Do_PlayRoutine(RoutineType.Turning, routine);
            return turnTime;
        }
        #endregion

        /// <summary>
        /// Copies each node's gridPosition in order. ElementAt inside the loop walks the sequence
        /// again unless it supports indexing.
        /// </summary>
        protected IEnumerable<Vector2Int> get_PathFromNodes(IEnumerable<PathNode> nodes)
        {
            Vector2Int[] path = new Vector2Int[nodes.Count()];
            for (int i = 0; i < path.Length; i++)
            {
                path[i] = nodes.ElementAt(i).gridPosition;
            }
            return path;
        }

        #region Routines
        public void Do_PlayRoutine(RoutineType type, IEnumerator routine)
        {
            // Stopping the old routine first means its onComplete never fires. Do_FollowPath
            // therefore silently drops the previous walk's callback.
            do_StopRoutine(type);

            int typeId = Convert.ToInt32(type);
            // StartCoroutine runs the routine up to its first yield before returning, so an empty
            // path or a zero-length turn finishes inside this call.
            routines[typeId] = StartCoroutine(routine);
        }
        protected void do_StopRoutine(RoutineType type)
        {
            int typeId = Convert.ToInt32(type);
            if (routines[typeId] == null)
            {
                return;
            }
            StopCoroutine(routines[typeId]);
            routines[typeId] = null;
        }
        protected void do_StopAllRoutines()
        {
            do_StopRoutine(RoutineType.Behaviour);
            do_StopRoutine(RoutineType.Movement);
            do_StopRoutine(RoutineType.Turning);
        }
        #endregion

        #region IEnumerators
        private IEnumerator routine_Turn(float startAngle, float endAngle, float deltaAngle, float time, Action onComplete)
        {
            float timer = 0;

            Coroutines.CalcMethod calcMethod = FrankMath.easeInOutCubic;

            on_TurnStart(deltaAngle);

            Vector3 angles = new Vector3();

            while (timer < time)
            {
                // easeInOutCubic slows the start and end of the turn. timer is scaled by
                // StaticTimeMultiplier, so the time scale speeds up or slows the turn.
                angles.y = Mathf.LerpAngle(startAngle, endAngle, calcMethod.Invoke(timer / time));
                transform.localEulerAngles = angles;
                timer += Time.deltaTime * TimeManager.StaticTimeMultiplier;
                yield return null;
            }

            // The final frame can stop short of the target, so the exact end angle is set here.
            angles.y = endAngle;
            transform.localEulerAngles = angles;
            on_TurnEnd();
            onComplete?.Invoke();
        }
        /// <summary>
        /// Walks cell by cell, facing each cell while moving. It only waits for the turn when
        /// get_PausesWhenTurning is true.
        /// </summary>
        protected IEnumerator routine_FollowPath(IEnumerable<Vector2Int> path, Action onComplete)
        {
            Vector3 start = transform.localPosition;
            float timer = 0f;

            float baseMoveTime = get_MoveTimePerTile();
            bool hasTurned = false;
            Action turnCompletedAction = () =>
            {
                hasTurned = true;
            };

            foreach (Vector2Int node in path)
            {
                // Turn
                Vector3 end = new Vector3(node.x + 0.5f, 0f, node.y + 0.5f);

                hasTurned = false;
                float moveTime = Do_Turn(end, turnCompletedAction);
                if (get_PausesWhenTurning())
                {
                    while (!hasTurned)
                    {
                        yield return null;
                    }
                }

                // Setting the world position and reading localPosition converts the target into
                // local space. The Lerp below overwrites the position before the next yield, so
                // this jump is never drawn.
                transform.position = end;

                // Move
                end = transform.localPosition;

                moveTime = baseMoveTime;

                // Warp
                float distance = Mathf.Abs(end.x - start.x) +
                    Mathf.Abs(end.z - start.z);

                // The test uses the x and z offsets added together, not straight-line distance. A
                // side step gives 1, but a diagonal gives 1 + 1 = 2. Any step over 1.5 takes 1.4 ×
                // 0.5 = 0.7 s.
                if (distance > 1.5f)
                {
                    // Warp detected
                    moveTime *= 1.4f;
                }

                on_MoveStart();
                while (timer < moveTime)
                {
                    transform.localPosition = Vector3.Lerp(start, end, timer / moveTime);
                    timer += Time.deltaTime * TimeManager.StaticTimeMultiplier;
                    yield return null;
                }
                transform.localPosition = end;
                on_MoveEnd(false);

                // Overshoot carries into the next cell, so frame remainders are kept. Ending at
                // 0.52 with moveTime 0.5 starts the next cell at 0.02.
                timer -= moveTime;
                start = end;
            }

            // on_MoveEnd(false) marks each cell and true marks the end of the path. An empty path
            // goes straight here.
            on_MoveEnd(true);

            onComplete?.Invoke();
        }

        protected virtual float get_MoveTimePerTile() => moveTimePerTile;
        protected virtual float get_MoveTimePerAngle() => turnTimePerAngle;
        protected virtual bool get_PausesWhenTurning() => false;
        protected virtual bool get_InvertMovementPenalties() => false;

        protected virtual void on_TurnStart(float deltaAngle)
        {

        }
        protected virtual void on_TurnEnd()
        {

        }

        protected virtual void on_MoveStart()
        {

        }
        protected virtual void on_MoveEnd(bool isFinalStop)
        {

        }
        #endregion
        #endregion

        #region Input
        public void Do_SetInteractable(bool isInteractable)
        {
            colliderObject.Do_SetEnabled(isInteractable);
        }

        #region ITouchable
        public void Input_OnPressed()
        {
            // Without a handler from Do_SetOnPressed, a press does nothing.
            onPressed?.Invoke();
        }

        public void Input_OnHolding()
        { }
        public void Input_OnStartTouch(Vector3 worldPosition)
        { }
        public void Input_OnEndTouch()
        { }
        #endregion
        #endregion
    }
}
