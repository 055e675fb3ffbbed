/*
 * Shows a yellow mark and can be pressed while quests wait in its queue. Each press hands out one
 * quest through a dialogue and accepts it when the dialogue ends. After a delay of 1, it checks
 * the queue again to decide the mark and whether the character can be pressed.
 */
using System.Collections;
using System.Collections.Generic;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterInstance_Questgiver : CharacterInstance_Human
    {
        private Queue<Quest> startQuestQueue = new Queue<Quest>();
        private bool hasSpawned;
        private bool isInteracting = false;

        public void Do_AddQuestToQueue(Quest quest)
        {
            startQuestQueue.Enqueue(quest);

            // Before spawning, the quest is only queued; on_Spawned runs the first check.
            if (!hasSpawned)
            {
                return;
            }

            if(CharacterModel == null)
            {
                return;
            }

            do_CheckQueue();

        }

        public override void Do_StartBehaviour()
        {
            CharacterModel.Do_SetInteractable(false);
            Do_Spawn(true, on_Spawned);
        }

        public override void On_Pressed()
        {
            // Pressing is turned off at once so a second press can't start another dialogue; only
            // do_CheckQueue turns it back on.
            CharacterModel.Do_SetInteractable(false);

            if (startQuestQueue.Count == 0)
            {
                CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
                return;
            }
            
            // While this is true, do_CheckQueue does nothing, so a quest added during the dialogue
            // doesn't make the character pressable mid-conversation.
            isInteracting = true;

            Quest quest = startQuestQueue.Dequeue();

            Singleton<CameraControls>.Instance.Do_TrackTransform(CharacterModel.transform, 0.9f);
            do_TurnToCamera(0.5f, () => {

                Debug.Log("Giving quest: " + quest.identifier);
                AvatarSpeech.Instance.Do_PlayDialogue(this, quest.dialogue, () =>
                {
                    isInteracting = false;
                    Singleton<QuestManager>.Instance.Do_AcceptQuest(quest);
                    do_Delay(1f, do_CheckQueue);
                }, false);
            });
        }

        private void on_Spawned()
        {
            hasSpawned = true;
            do_CheckQueue();
        }

        private void do_CheckQueue()
        {
            if (isInteracting)
            {
                return;
            }

            if (startQuestQueue.Count == 0)
            {
                // An empty queue clears the mark and makes the character unpressable.
                CharacterModel.Do_SetInteractable(false);
                CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
                return;
            }

            CharacterModel.Do_SetInteractable(true);
            CharacterModel.Do_SetExclemationState(ExclemationState.Yellow);
        }
    }
}
