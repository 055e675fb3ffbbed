/*
 * Sends a hoofsmith from stable to stable to give hoof care to given horses. Do_SetHorses groups
 * the horses by stable into HorseCareVisit entries and queues them. After spawning, do_WalkToNext
 * takes one visit at a time, hides the character inside the stable and treats its horses one by
 * one with a timed pause. It then walks on and despawns once the queue is empty. Do_FinishQueue
 * applies the care to every visit still queued without walking.
 */
using System.Collections;
using System.Collections.Generic;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// One stop: a stable and those horses from the given list that live in it.
    /// </summary>
    public class HorseCareVisit
    {
        public Instance_Stable stable;
        public List<HorseData_Stabled> horses = new List<HorseData_Stabled>();
    }


    public class CharacterInstance_Hoofsmith : CharacterInstance_Human
    {
        private Queue<HorseCareVisit> queue = new Queue<HorseCareVisit>();
        private HorseCareVisit currentVisit;

        public void Do_SetHorses(IEnumerable<ID> horses)
        {
            // split them if they are in different stables
            var horseCareVisits = new List<HorseCareVisit>();

            foreach (ID id in horses)
            {
                Singleton<HorseManager>.Instance.Get_Instance(id, out Instance_Horse horse);
                HorseData_Stabled horseData = horse.Get_HorseData();
                horse.Get_Stable(out Instance_Stable stable);

                // Searches the visits built so far in order: horses given as A (stable 1), B
                // (stable 2), C (stable 1) give stable 1 {A, C} then stable 2 {B}, ordered by
                // first appearance.
                HorseCareVisit careVisit = null;
                foreach(HorseCareVisit otherCareVisit in horseCareVisits)
                {
                    if(otherCareVisit.stable == stable)
                    {
                        careVisit = otherCareVisit;
                        break;
                    }
                }

                if(careVisit == null)
                {
                    careVisit = new HorseCareVisit();
                    careVisit.stable = stable;
                    horseCareVisits.Add(careVisit);
                }

                careVisit.horses.Add(horseData);
            }

            // add those visits to the queue
            foreach(HorseCareVisit careVisit in horseCareVisits)
            {
                queue.Enqueue(careVisit);
            }
        }

        public override void Do_StartBehaviour()
        {
            // The character can't be pressed while spawning; do_WalkToNext makes it pressable
            // again.
            CharacterModel.Do_SetInteractable(false);
            Do_Spawn(false, do_WalkToNext);
            Singleton<ScheduleManager_Hoofsmith>.Instance.Do_LogVisit();
        }

        public void Do_FinishQueue()
        {
            while(queue.Count > 0)
            {
                HorseCareVisit careVisit = queue.Dequeue();

                foreach(HorseData_Stabled horse in careVisit.horses)
                {
                    horse.Do_SpecialistCare(HorseCareType.HoofSmith);
                }
            }
        }

        public override void On_Pressed()
        {
            string locKey = isLeaving ? "[HOOFSMITH_VISIT_DONE]" : "[HOOFSMITH_VISIT_WORKING]";
            AvatarSpeech.Instance.Do_PlayDialogue(this, new Dialogue(new LocString("Localization_Events", locKey)), null, true);
        }

        private void do_WalkToNext()
        {
            CharacterModel.Do_SetVisible(true);
            CharacterModel.Do_SetInteractable(true);

            if (queue.Count == 0)
            {
                Do_Despawn();
                return;
            }

            currentVisit = queue.Dequeue();

            // A failed walk calls do_WalkToNext again, so an unreachable stable is skipped and the
            // next visit is tried.
            do_WalkToBuilding
            (
                _ => on_StableReached(), do_WalkToNext,
                currentVisit.stable
            );

        }

        private void on_StableReached()
        {
            // While working inside, the character is hidden and can't be pressed; do_WalkToNext
            // shows it again.
            CharacterModel.Do_SetVisible(false);
            CharacterModel.Do_SetInteractable(false);
            do_HandleHorse(0);
        }

        private void do_HandleHorse(int index)
        {
            if (index >= currentVisit.horses.Count)
            {
                do_WalkToNext();
                return;
            }


            // Care is applied before the pause of 5 starts, and the callback recurses with the
            // next index until the list is done.
            currentVisit.horses[index].Do_SpecialistCare(HorseCareType.HoofSmith);

            IEnumerator routine = Singleton<TimeManager>.Instance.Routine_InvokeAction(5, () =>
                 do_HandleHorse(index + 1)
            );

            CharacterModel.Do_PlayRoutine(CharacterModel.RoutineType.Behaviour, routine);
        }
    }
}
