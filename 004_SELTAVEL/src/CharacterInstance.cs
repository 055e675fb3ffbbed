/*
 * Base class for a character's logic, kept apart from its CharacterModel, which it drives for
 * walking, turning and taps. Do_SetModel has to come before anything that moves or talks, because
 * spawning, dialogue and despawning all act through the model. A character enters with Do_Spawn,
 * taking a CharacterSpawner slot or else stopping at the entrance. It leaves with Do_Despawn,
 * which walks it off the grid and ends in Do_SelfDestruct. Do_DialogueRoutine chains these steps
 * with a timeout kept in timedActionToken, so self-destruction can cancel a pending timeout.
 */
using System;
using System.Collections;
using UnityEngine;
using MHUtils;
using System.Linq;
using System.Collections.Generic;

namespace SELTAVEL
{
    public abstract class CharacterInstance : IIdentifiable, IDestructable
    {
        /// <summary>
        /// A press-started dialogue (On_Pressed) restarts the subclass behaviour when it ends,
        /// unless a subclass replaces onDialogueFinished.
        /// </summary>
        public CharacterInstance()
        {
            onDialogueFinished = on_DialogueFinished;
        }

        public abstract void Do_StartBehaviour();

        #region IIdentifiable
        private SavableID characterID = new SavableID("id");
        public virtual void Do_SetID(ID id)
        {
            characterID.IdValue = id;
        }
        public ID Get_ID() => characterID.IdValue;
        #endregion

        public virtual void Do_SetIdentity(CharacterIdentity characterIdentity)
        {
            this.characterIdentity = characterIdentity;
        }

        #region Model
        private CharacterModel characterModel;
        public CharacterModel CharacterModel => characterModel;

        public virtual void Do_SetModel(CharacterModel characterModel)
        {
            this.characterModel = characterModel;
            // This replaces any earlier press handler on the model. Do_DialogueRoutine later
            // installs its own handler, and calling Do_SetModel again restores On_Pressed.
            CharacterModel.Do_SetOnPressed(On_Pressed);
        }
        #endregion

        #region IDestructable
        public virtual void Do_SelfDestruct()
        {
            // The pending timeout is cancelled first, so its leave() cannot run against the model
            // destroyed below.
            TimedActionToken.Do_Cancel(ref timedActionToken);
            // A character destroyed in its slot, as at the end of the day, frees it for the next.
            Singleton<CharacterSpawner>.Instance.Do_ReturnCharacterSlot(this);
            // The null-conditional makes a second call harmless for the model, because
            // characterModel is null after the first call.
            characterModel?.Do_SelfDestruct();
            characterModel = null;
            characterIdentity = null;
        }
        #endregion

        #region IIdentity
        private CharacterIdentity characterIdentity;
        public CharacterIdentity CharacterIdentity => characterIdentity;
        #endregion

        #region Dialogue
        protected Dialogue dialogue;
        protected Action onDialogueFinished;
        protected Action<DialogueOption> onDialogueOptionSelected;
        public virtual void On_Pressed()
        {
            // A press is ignored while the model's collider object is inactive, or when no
            // dialogue is assigned.
            if (!CharacterModel.IsInteractable)
            {
                return;
            }

            if (dialogue == null)
            {
                return;
            }

            // Stopping the model's routines halts any walk or turn in progress, so the character
            // stays still while it talks.
            characterModel.Do_ResetCharacter();
            do_TurnToCamera(() =>
            {
                MHUtils.Singleton<AvatarSpeech>.Instance.Do_PlayDialogue(this, dialogue, onDialogueFinished, false, onDialogueOptionSelected);
            });
        }
        protected virtual void on_DialogueFinished()
        {
            Do_StartBehaviour();
        }

        /// <summary>
        /// Spawns the character into a slot and shows the importance icon once it arrives. Only
        /// after that does it accept a press. A press cancels the timeout, turns the character to
        /// the camera, waits 0.5 s and plays the dialogue. Afterwards completeCallback runs and, if
        /// autoLeaveAfterDialogue is set, the character despawns. If the timeout fires first,
        /// timeOutCallback runs and the character leaves. Without auto-leave, canInteract stays
        /// false and the timeout is already cancelled, so the character stays and ignores later
        /// presses.
        /// </summary>
        public void Do_DialogueRoutine(Dialogue dialogue, ExclemationState importance, Action completeCallback = null, Action<DialogueOption> optionCallback = null,
            Action timeOutCallback = null, GameTime returnTime = null, bool autoLeaveAfterDialogue = true)
        {
            if (returnTime == null
                || returnTime.Get_IsZeroOrNegative())
            {
                // A missing or non-positive returnTime falls back to new GameTime(19, 0).
                returnTime = new GameTime(19, 0);
            }

            // Setup actions
            bool canInteract = false;
            // The timeout is kept in the field, so Do_SelfDestruct cancels it.
            timedActionToken = null;
            this.CharacterModel.Do_SetOnPressed(() =>
            {
                // On metting npc
                if (!canInteract)
                {
                    return;
                }

                // Setup dialogue routine
                canInteract = false;
                // Cancelling here stops the timeout from making the character leave in the middle
                // of the conversation.
                TimedActionToken.Do_Cancel(ref timedActionToken);
                do_TurnToCamera(() =>
                {
                    do_Delay(0.5f, () =>
                    {
                        // Start convo
                        MHUtils.Singleton<AvatarSpeech>.Instance.Do_PlayDialogue(this, dialogue, () =>
                        {
                            // On convo finished
                            completeCallback?.Invoke();
                            if (autoLeaveAfterDialogue)
                            {
                                leave();
                            }
                        }, true, optionCallback);
                    });
                    
                });
            });

            // Spawn npc
            Do_Spawn(true, () =>
            {
                CharacterModel.Do_SetExclemationState(importance);
                // The timeout is armed only after the character has arrived, and interaction is
                // enabled right after it.
                timedActionToken = Singleton<TimeManager>.Instance.timedActionKeeper.Get_TimedAction(returnTime, () =>
                {
                    // On timed out
                    timeOutCallback?.Invoke();
                    leave();
                });

                canInteract = true;
            });

            // Clearing canInteract makes any press during the exit walk do nothing.
            void leave()
            {
                canInteract = false;
                CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
                Do_Despawn();
            }
        }

        
        #endregion

        #region Spawning
        protected TimedActionToken timedActionToken;
        protected bool isLeaving;
        public bool IsLeaving => isLeaving;
        public void Do_Spawn(bool occupyCharacterSlot, System.Action onComplete = null)
        {
            // Resetting isLeaving lets a character that was leaving be spawned again.
            isLeaving = false;
            IEnumerable<Vector2Int> path;
            // With every slot taken, the character stops at the entrance instead.
            if (!occupyCharacterSlot || !Singleton<CharacterSpawner>.Instance.Do_RequestCharacterSlot(this, out path))
            {
                Singleton<CharacterSpawner>.Instance.Get_EntrancePath(out path);
            }

            // The character is placed at the path's first point, so it appears there instead of
            // walking from wherever it was.
            characterModel.Do_SnapToPath(path);
            // The first point is the spot just snapped to. Keeping it would add a zero-length
            // first step.
            path = do_RemoveFirstPoint(path);

            characterModel.Do_FollowPath(path, onComplete);
        }

        public void Do_Despawn()
        {
            Do_Despawn(null, null);
        }
        /// <summary>
        /// Returns the slot, then walks the character off the grid and destroys it. A character
        /// outside the grid or already on an entrance point walks the exit path at once. Any other
        /// character first pathfinds to one of the entrance points, and if no path is found it
        /// self-destructs on the spot.
        /// </summary>
        public virtual void Do_Despawn(Action onExitReached, Action onDespawning = null)
        {
            isLeaving = true;
            Singleton<CharacterSpawner>.Instance.Do_ReturnCharacterSlot(this);

            Vector2Int gridPosition = characterModel.Get_GridPosition();

            // Do_SelfDestruct is combined into the callback given to the exit walk, so the
            // character is destroyed when the walk finishes.
            onDespawning = FrankUtility.Get_CombineActions(onDespawning, Do_SelfDestruct);

            if (!Singleton<GridManager>.Instance.Get_IsPointWithinGrid(gridPosition))
            {
                // Already outside bounds
                despawn();
                return;
            }

            IEnumerable<Vector2Int> exits = Singleton<CharacterSpawner>.Instance.Get_EntrancePoints();
            if (exits.Contains(gridPosition))
            {
                // Already at exit spot
                despawn();
                return;
            }

            characterModel.Do_FindAndFollowPath(despawn, Do_SelfDestruct, exits.ToArray());

            void despawn()
            {
                // Presses are turned off before the walk off screen.
                CharacterModel.Do_SetInteractable(false);
                onExitReached?.Invoke();

                // Walk off screen
                IEnumerable<Vector2Int> exitPath = get_ExitPath();
                characterModel.Do_FollowPath(exitPath, onDespawning);
            }
        }
        #endregion

        #region Walking
        /// <summary>
        /// Builds a map from each entrance cell to its building, then pathfinds to whichever
        /// entrance the pathfinder picks. On arrival the current cell finds the building. If that
        /// cell is not in the map, neither callback runs. An empty building list, or buildings
        /// without entrance points, call onError. An entrance cell shared by two buildings makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        protected void do_WalkToBuilding(System.Action<Instance_Building> onComplete, System.Action onError = null, params Instance_Building[] buildings)
        {
            if (FrankUtility.Get_IsEmptyCollection(buildings))
            {
                onError?.Invoke();
                return;
            }

            Dictionary<Vector2Int, Instance_Building> buildingEntrances = new Dictionary<Vector2Int, Instance_Building>();
            List<Vector2Int> entrances = new List<Vector2Int>();

            // Gather entrance positions
            foreach (Instance_Building building in buildings)
            {
                building.Get_EntranceGridPoints(out var points);
                entrances.AddRange(points);

                foreach (Vector2Int point in points)
                {
                    buildingEntrances.Add(point, building);
                }
            }

            if (buildingEntrances.Count == 0)
            {
                onError?.Invoke();
                return;
            }

            // Walk to entrances
            characterModel.Do_FindAndFollowPath(() =>
            {
                // Entered building
                Vector2Int posistion = characterModel.Get_GridPosition();

                if (buildingEntrances.TryGetValue(posistion, out var building))
                {
                    onComplete?.Invoke(building);
                }
            }, onError, entrances.ToArray());
        }
        protected void do_WalkToPosition(Vector2Int toGridPosition, Action onComplete, Action onError = null)
        {
            characterModel.Do_FindAndFollowPath(onComplete, onError, toGridPosition);
        }

        protected void do_TurnToCamera(Action onComplete)
        {
            Vector3 cameraPosition = Singleton<CameraControls>.Instance.Get_ActualCameraPosition();
            characterModel.Do_Turn(cameraPosition, onComplete);
        }
        protected void do_TurnToCamera(float delay, Action onComplete)
        {
            // Waits delay seconds after the turn completes before calling onComplete.
            do_TurnToCamera(() =>
            {
                do_Delay(delay, onComplete);
            });
        }

        protected IEnumerable<Vector2Int> get_ExitPath()
        {
            Vector2Int position = characterModel.Get_GridPosition();
            Singleton<CharacterSpawner>.Instance.Get_ExitPath(position, out var exitPath);
            // The first point is dropped, as in Do_Spawn, so the walk does not begin with a step
            // onto the current cell.
            exitPath = do_RemoveFirstPoint(exitPath);
            return exitPath;
        }

        /// <summary>
        /// Returns an empty path unchanged. Otherwise it returns a copied list without its head,
        /// for example [a, b, c] becomes [b, c].
        /// </summary>
        protected static IEnumerable<Vector2Int> do_RemoveFirstPoint(IEnumerable<Vector2Int> path)
        {
            if (FrankUtility.Get_IsEmptyCollection(path))
            {
                return path;
            }
            List<Vector2Int> pointList = path.ToList();
            pointList.RemoveAt(0);
            return pointList;
        }

        protected void do_Delay(float time, Action action)
        {
            IEnumerator routine = Singleton<TimeManager>.Instance.Routine_InvokeAction(time, action);
            // The coroutine runs on the model, so destroying the model stops it. It is not stored
            // in the model's routine slots, so Do_ResetCharacter does not stop it.
            characterModel.StartCoroutine(routine);
        }
        #endregion
    }
}
