/*
 * Defines character behaviours as objects with a start, interrupt, finish and error lifecycle,
 * plus a movement behaviour and a queue holder that only stores a character and a list of states.
 * Do_StartBehaviour stores the character and runs the subclass hook before the started action.
 * Subclasses call do_FinishBehaviour when their work completes, which runs the finish hook and
 * then the finished action. The movement state asks the character model to find and follow a path
 * to grid cells or building entrances. On a failed path it snaps the character to a spawner
 * entrance and tries exactly once more.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MHUtils;
using System;

namespace SELTAVEL
{
    public class BehaviourQueue
    {
        protected CharacterInstance characterInstance;
        protected List<BehaviourState> behaviourQueue = new();
    }

    /// <summary>
    /// characterInstance is only assigned in Do_StartBehaviour, so subclass hooks can rely on it
    /// only from on_StartBehaviour onward.
    /// </summary>
    public abstract class BehaviourState
    {
        protected CharacterInstance characterInstance;
        protected Action onBehaviourStarted;
        protected Action onBehaviourInterrupted;
        protected Action onBehaiourError;
        protected Action onBehaviourFinished;

        /// <summary>
        /// All four actions are optional, and each is invoked with ?. so a null one is skipped.
        /// </summary>
        public BehaviourState(Action onBehaviourStarted = null, Action onBehaviourInterrupted = null, Action onBehaiourError = null, Action onBehaviourFinished = null)
        {
            this.onBehaviourStarted = onBehaviourStarted;
            this.onBehaviourInterrupted = onBehaviourInterrupted;
            this.onBehaiourError = onBehaiourError;
            this.onBehaviourFinished = onBehaviourFinished;
        }

        /// <summary>
        /// The hook runs before the started action, so for the movement state the path request has
        /// already been issued when listeners are told it started.
        /// </summary>
        public void Do_StartBehaviour(CharacterInstance characterInstance) { this.characterInstance = characterInstance; on_StartBehaviour(); onBehaviourStarted?.Invoke(); }
        public void Do_StopBehaviour() { on_StopBehaviour(); onBehaviourInterrupted?.Invoke(); }
        /// <summary>
        /// Protected so that only a subclass decides when the behaviour is complete, here from path
        /// or turn callbacks.
        /// </summary>
        protected void do_FinishBehaviour() { on_FinishBehaviour(); onBehaviourFinished?.Invoke(); }

        protected abstract void on_StartBehaviour();
        protected abstract void on_StopBehaviour();
        protected abstract void on_FinishBehaviour();
        /// <summary>
        /// The base version only raises the error action; the movement state invokes that action
        /// directly instead of going through this method.
        /// </summary>
        protected virtual void on_BehaviourError() { onBehaiourError?.Invoke(); }
    }

    public class BehaviourState_Move : BehaviourState
    {
        /// <summary>
        /// Set only by building moves, to the building whose entrance the character stopped on;
        /// grid-position moves never assign it.
        /// </summary>
        public Instance_Building BuildingTarget { get; private set; }

        /// <summary>
        /// Exactly one of the two target collections is assigned, depending on the constructor
        /// used; the other stays null.
        /// </summary>
        private IEnumerable<Vector2Int> gridPositionTargets;
        private IEnumerable<Instance_Building> buildingTargets;

        /// <summary>
        /// Shared by both move routines and never reset, so the state allows one recovery attempt
        /// over its whole lifetime.
        /// </summary>
        private bool hasRetried;

        /// <summary>
        /// onBehaviourFinished here is passed to the base as the finish callback.
        /// </summary>
        public BehaviourState_Move(Vector2Int gridPosition, Action onBehaviourStarted = null, Action onBehaviourInterrupted = null, Action onBehaviourFinished = null) : base(onBehaviourStarted, onBehaviourInterrupted, onBehaviourFinished: onBehaviourFinished)
        {
            gridPositionTargets = new[] { gridPosition };
        }
        /// <summary>
        /// As with the grid-position constructor, only the started, interrupted and finished
        /// actions reach the base, so the base's error action keeps its null default.
        /// </summary>
        public BehaviourState_Move(Instance_Building building, Action onBehaviourStarted = null, Action onBehaviourInterrupted = null, Action onBehaviourFinished = null) : base(onBehaviourStarted, onBehaviourInterrupted, onBehaviourFinished: onBehaviourFinished)
        {
            buildingTargets = new[] { building };
        }
        public BehaviourState_Move(Instance_Building[] buildings, Action onBehaviourStarted = null, Action onBehaviourInterrupted = null, Action onBehaviourFinished = null) : base(onBehaviourStarted, onBehaviourInterrupted, onBehaviourFinished: onBehaviourFinished)
        {
            buildingTargets = buildings;
        }

        /// <summary>
        /// Grid targets are checked first; with neither kind present only an error is logged and no
        /// callback fires, so the behaviour never finishes.
        /// </summary>
        protected override void on_StartBehaviour()
        {
            if (!gridPositionTargets.Get_IsEmptyCollection())
            {
                do_MoveToGridPosition();
            }
            else if (!buildingTargets.Get_IsEmptyCollection())
            {
                do_MoveToBuillding();
            }
            else
            {
                Debug.LogError("BehaviourState_Move has no targets");
            }
        }

        private void do_MoveToGridPosition()
        {
            // The first callback runs on arrival and finishes the behaviour; the second runs when
            // finding or following the path fails.
            characterInstance.CharacterModel.Do_FindAndFollowPath(() => {
                do_FinishBehaviour();
            },
            () => {
                if (hasRetried)
                {
                    onBehaiourError?.Invoke();
                    return;
                }
                hasRetried = true;

                // Recovery places the character on the first spawner entrance point and requests
                // the same path again; a second failure ends with the error action instead of
                // looping.
                var point = CharacterSpawner.Instance.Get_EntrancePoints().FirstOrDefault();
                characterInstance.CharacterModel.Do_SnapToGridPosition(point);
                do_MoveToGridPosition();
            }, 
            gridPositionTargets.ToArray());
        }

        private void do_MoveToBuillding()
        {
            // The flat list is the pathfinding target, and the per-building list keeps each
            // building's entrances at the same index as in buildingTargets so the arrival cell can
            // be mapped back.
            List<Vector2Int> buildingPoints = new();
            List<IEnumerable<Vector2Int>> buildingEntrances = new();
            foreach(var building in buildingTargets)
            {
                building.Get_EntranceGridPoints(out var points);
                buildingPoints.AddRange(points);
                buildingEntrances.Add(points);
            }

            characterInstance.CharacterModel.Do_FindAndFollowPath(() => {

                var arrivedPosition = characterInstance.CharacterModel.Get_GridPosition();
                // The first building in target order whose entrances include the arrival cell
                // wins; for example, arriving on an entrance of the second of two buildings
                // selects i = 1.
                for (int i = 0; i < buildingTargets.Count(); i++)
                {
                    if (buildingEntrances[i].Contains(arrivedPosition))
                    {
                        BuildingTarget = buildingTargets.ElementAt(i);
                        break;
                    }
                }

                // Finishing waits until the turn toward the chosen building's middle point
                // completes.
                characterInstance.CharacterModel.Do_Turn(BuildingTarget.Movement.Get_MiddlePoint().position, do_FinishBehaviour);
            },
            () => {
                if (hasRetried)
                {
                    onBehaiourError?.Invoke();
                    return;
                }
                hasRetried = true;

                var point = CharacterSpawner.Instance.Get_EntrancePoints().FirstOrDefault();
                characterInstance.CharacterModel.Do_SnapToGridPosition(point);
                do_MoveToBuillding();
            }, 
            buildingPoints.ToArray());
        }

        protected override void on_StopBehaviour()
        {
            // Interrupting resets the character model; the finish hook has nothing to undo,
            // because the callbacks run in do_FinishBehaviour.
            characterInstance.CharacterModel.Do_ResetCharacter();
        }
        protected override void on_FinishBehaviour()
        {
            
        }
    }
}
