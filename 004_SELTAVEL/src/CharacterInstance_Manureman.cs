/*
 * Runs a manure removal visit. Stops are added from schedule data, and the summed cost is charged
 * once after spawning. The character then walks to each queued storage in turn, waits, records and
 * empties what is stored, and despawns when the queue is empty.
 */
using MHUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterInstance_Manureman : CharacterInstance_Human
    {
        private Queue<Instance_ManureStorage> queue = new Queue<Instance_ManureStorage>();
        private int cost = 0;
        private bool isSpeedVisit;
        private Instance_ManureStorage currentTarget;

        public bool Get_HasStorageInQueue(Instance_ManureStorage storage)
        {
            Debug.Log("Queue check: " + (currentTarget == storage || queue.Contains(storage)));
            // The storage being walked to counts as queued even though it has already left the
            // queue.
            return currentTarget == storage || queue.Contains(storage);
        }

        public bool Get_IsSpeedVisit()
        {
            return isSpeedVisit;
        }

        public bool Do_AddStop(ScheduleData_Manure data)
        {
            // Once leaving, the call returns false and takes neither the data's IDs nor its cost.
            if(isLeaving)
            {
                return false;
            }

            data.Do_IterateIDs(id =>
            {
                // IDs that don't resolve to a manure storage are skipped, but the data's full cost
                // is still added below.
                if(!Singleton<BuildingManager>.Instance.Get_Instance<Instance_ManureStorage>(id, out Instance_ManureStorage storage))
                {
                    return;
                }
                queue.Enqueue(storage);

            });

            cost += data.Cost;
            // Cost adds up across calls, while the speed flag keeps the value from the last call.
            isSpeedVisit = data.IsSpeedVisit;
            return true;
        }

        public override void Do_StartBehaviour()
        {
            isLeaving = false;
            CharacterModel.Do_SetInteractable(false);
            Do_Spawn(false, do_Start);
        }

        private void do_Start()
        {
            Singleton<ScheduleManager_Manure>.Instance.Do_SaveVisit(isSpeedVisit);
            // The charge is made when the visit starts and uses the cost summed from every
            // Do_AddStop up to then.
            Singleton<FinanceManager>.Instance.Do_ForceSubtractMoney(cost, FinancialHistoryType.Exp_Rec_ManureRemoval);

            do_WalkToNext();
        }

        private void do_WalkToNext()
        {
            CharacterModel.Do_SetInteractable(true);

            if (queue.Count == 0)
            {
                Do_Despawn();
                return;
            }

            currentTarget = queue.Dequeue();

            // A null entry is skipped by moving straight on to the next target.
            if(currentTarget == null)
            {
                do_WalkToNext();
                return;
            }

            do_WalkToBuilding
            (
                building =>
                {
                    IEnumerator action = Singleton<TimeManager>.Instance.Routine_InvokeAction(3, () =>
                    {
                        if (currentTarget == null)
                        {
                            do_WalkToNext();
                            return;
                        }


                        int storedAmount = currentTarget.StoredAmount;

                        // A storage that is already empty is passed over and not recorded as an
                        // emptying.
                        if (storedAmount == 0)
                        {
                            currentTarget = null;
                            do_WalkToNext();
                            return;
                        }

                        Singleton<ScheduleManager_Manure>.Instance.Do_SaveEmptying(storedAmount);
                        currentTarget.Do_EmptyStorage();
                        currentTarget = null;
                        do_WalkToNext();
                    });

                    CharacterModel.StartCoroutine(action);
                },
                do_WalkToNext,
                currentTarget
            );
        }

        public override void On_Pressed()
        {
            AvatarSpeech.Instance.Do_PlayDialogue(this, new Dialogue(new LocString("Localization_Events", "[MANURE_DIALOGUE]")), null, true);
        }
    }
}
