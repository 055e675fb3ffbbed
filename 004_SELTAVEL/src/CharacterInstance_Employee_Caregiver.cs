/*
 * Sends a caregiver through one round per stable that holds any of the given horses: hay storage,
 * the stable, manure storage, straw storage, the stable again, then the next stable.
 * Do_AddHorseToCareFor fills a map from stable to horse count, and Do_StartBehaviour then spawns
 * the character. Each step walks to a building, and on arrival it waits for a number of minute
 * steps based on the current stable's count and then calls the next step. An empty map at the
 * start sends the character to a slot to complain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterInstance_Employee_Caregiver : CharacterInstance_Employee
    {
        /// <summary>
        /// Maps each stable to how many of the given horses live there, and that count scales every
        /// wait in the stable's round.
        /// </summary>
        private Dictionary<Instance_Stable, int> sim_care_stablesToVisit = new Dictionary<Instance_Stable, int>();
        /// <summary>
        /// Holds the entry for the round in progress; every step reads its Key and Value, so
        /// sim_care_StartRound must set it before step one runs.
        /// </summary>
        private KeyValuePair<Instance_Stable, int> sim_care_currentStable;

        // this function should be call before Do_StartBehaviour
        public bool Do_AddHorseToCareFor(Instance_Horse horse)
        {
            // A horse without a stable is not counted and returns false; Do_SetHorsesToCareFor
            // discards that result.
            if(!horse.Get_Stable(out Instance_Stable stable))
            {
                return false;
            }

            if (sim_care_stablesToVisit.ContainsKey(stable))
            {
                // Two horses in one stable give a single entry of 2, so that stable is visited
                // once per round with longer waits.
                sim_care_stablesToVisit[stable]++;
                return true;
            }

            sim_care_stablesToVisit.Add(stable, 1);
            return true;
        }
        public void Do_SetHorsesToCareFor(IEnumerable<Instance_Horse> horses)
        {
            foreach (Instance_Horse horse in horses)
            {
                Do_AddHorseToCareFor(horse);
            }
        }


        public override void Do_StartBehaviour()
        {
            Do_Spawn(false, sim_care_EntranceReached);
        }
        
        private void sim_care_EntranceReached()
        {
            CharacterModel.Do_SetInteractable(true);

            if (sim_care_stablesToVisit.Count > 0)
            {
                // There were horses to care for, carry on!
                sim_care_StartRound();
            }
            else
            {
                // With nothing to care for, the spawner only supplies a position, and the
                // character complains on the spot or walks there first.
                MHUtils.Singleton<CharacterSpawner>.Instance.Do_RequestCharacterSlot_PositionOnly(this, out Vector2Int position);

                if (position == CharacterModel.Get_GridPosition())
                {
                    sim_NoWorkComplain();
                }
                else
                {
                    CharacterModel.Do_FindAndFollowPath(sim_NoWorkComplain, null, position);
                }
            }

            return;
        }
        
        private void sim_care_StartRound()
        {
            if (sim_care_stablesToVisit.Count == 0)
            {
                // We're done, all horses cared for.
                sim_care_Finished();
                return;
            }

            // Takes whichever entry the dictionary enumerates first, so the stable order need not
            // follow the order horses were added.
            sim_care_currentStable = sim_care_stablesToVisit.First();
            sim_care_stablesToVisit.Remove(sim_care_currentStable.Key); // remove it already now to make the process loop not get stuck on non interactable stables

            
            sim_care_One_HayStorage();
            return;
        }

        private void sim_care_One_HayStorage()
        {
            var hayStorages = MHUtils.Singleton<BuildingManager>.Instance.Get_Storages(StorageType.Hay);

            if (FrankUtility.Get_IsEmptyCollection(hayStorages))
            {
                sim_care_Two_Stable();
                return;
            }

            // Wait equals the horse count: a stable of 3 horses waits 3 here, 6 at the stable, 3
            // at manure, 3 at straw and 3 back at the stable, 18 minute steps in all. A missing
            // storage type skips its step and its wait.
            Action<Instance_Building> walkCallback = building => sim_WaitMinuteSteps(sim_care_currentStable.Value, false, sim_care_Two_Stable);
            do_WalkToBuilding(walkCallback, sim_Error, hayStorages.ToArray());
            return;
        }

        private void sim_care_Two_Stable()
        {
            // The first stable stop waits twice the horse count, and a failed walk goes to
            // sim_Error instead of the next step.
            do_WalkToBuilding(building => sim_WaitMinuteSteps(sim_care_currentStable.Value * 2, true, sim_care_Three_ManureStorage), sim_Error, sim_care_currentStable.Key);
        }

        private void sim_care_Three_ManureStorage()
        {
            // ask if they have no manure storages in the world
            var manureStorages = MHUtils.Singleton<BuildingManager>.Instance.Get_Buildings<Instance_ManureStorage>();

            

            if(manureStorages == null || manureStorages.Count() == 0)
            {
                sim_care_Four_StrawStorage();
                return;
            }
            

            Action<Instance_Building> walkCallback = building => sim_WaitMinuteSteps(sim_care_currentStable.Value, false, sim_care_Four_StrawStorage);
            do_WalkToBuilding(walkCallback, sim_Error, manureStorages.ToArray());
        }

        private void sim_care_Four_StrawStorage()
        {
            var strawStorages = MHUtils.Singleton<BuildingManager>.Instance.Get_Storages(StorageType.Straw);


            if (strawStorages == null || strawStorages.Count() == 0)
            {
                sim_care_Five_Stable();
                return;
            }


            Action<Instance_Building> walkCallback = building => sim_WaitMinuteSteps(sim_care_currentStable.Value, false, sim_care_Five_Stable);
            do_WalkToBuilding(walkCallback, sim_Error, strawStorages.ToArray());
        }

        private void sim_care_Five_Stable()
        {
            do_WalkToBuilding(building => sim_WaitMinuteSteps(sim_care_currentStable.Value, true, sim_care_StartRound), sim_Error, sim_care_currentStable.Key);
        }

        
        private void sim_care_Finished()
        {
            // Cancels any pending timed action, leaves the end-of-day dialogue available while the
            // character walks out, and clears it from the despawn callback.
            timedActionToken?.Do_Cancel();
            dialogue = new Dialogue(new LocString("Localization_Employees", "[EMPLOYEE_ENDOFDAY]"));
            onDialogueFinished = () =>
            {
                dialogue = null;
                Do_Despawn();
            };

            Do_Despawn(() => dialogue = null);
        }

        public override void On_Pressed()
        {
            MHUtils.Singleton<CameraControls>.Instance.Do_TrackTransform(CharacterModel.transform, 0.8f);
            MHUtils.Singleton<WindowManager>.Instance.Do_AddWindow<Window_Employee>(false).Do_SetWindow(this);
        }
    }
}
