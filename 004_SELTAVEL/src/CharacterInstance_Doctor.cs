/*
 * Runs a visiting doctor who gives one kind of specialist care to horses grouped by stable into a
 * queue of visits. The doctor walks to each queued stable and hides inside while caring for its
 * horses one by one. Then the doctor reappears and walks on, despawning when the queue is empty.
 * Do_SetHorses has to fill the queue before Do_StartBehaviour; otherwise the doctor despawns right
 * after spawning.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MHUtils;

namespace SELTAVEL {
  public class CharacterInstance_Doctor : CharacterInstance_Human {
    Queue<HorseCareVisit> queue = new Queue<HorseCareVisit>();

    HorseCareType careType;
    HorseCareVisit currentVisit;

    /// <summary>
    /// Each ID must resolve to a horse in a stable, because the lookup results are used without
    /// checks. Visits keep first-seen order: horses in stables A, B, A give a visit to A with two
    /// horses, then one to B.
    /// </summary>
    public void Do_SetHorses(HorseCareType careType, IEnumerable<ID> horses) {
      this.careType = careType;
      // Sort in queues per stable.
      // For each horse, find stable.
      List<HorseCareVisit> visits = new List<HorseCareVisit>();
      foreach (ID horseId in horses) {
        Singleton<HorseManager>.Instance.Get_Instance(horseId, out Instance_Horse horse);
        HorseData_Stabled horseData = horse.Get_HorseData();
        horse.Get_Stable(out Instance_Stable stable);
        HorseCareVisit visit = null;
        foreach (HorseCareVisit subVisit in visits) {
          if (subVisit.stable != stable) continue;
          visit = subVisit;
          break;
        }
        if (visit == null) {
          visit = new HorseCareVisit();
          visit.stable = stable;
          visits.Add(visit);
        }
        visit.horses.Add(horseData);
      }

      foreach (HorseCareVisit visit in visits) {
        queue.Enqueue(visit);
      }
    }

    public override void Do_StartBehaviour() {
      isLeaving = false;
      // The doctor stays non-interactable while spawning; do_WalkToNext turns interaction on.
      CharacterModel.Do_SetInteractable(false);
      Do_Spawn(false, do_WalkToNext);
      Singleton<ScheduleManager_Doctor>.Instance.Do_LogVisit();
    }
    /// <summary>
    /// Dequeues the visits that are still waiting and gives their horses the visit's care.
    /// </summary>
    public void Do_FinishQueue() {
      // The visit in progress was already dequeued, so only stables not yet reached get their care
      // here.
      while (queue.Count > 0) {
        HorseCareVisit visit = queue.Dequeue();
        foreach(HorseData_Stabled horse in visit.horses) {
          horse.Do_SpecialistCare(careType);
        }
      }
    }

    #region OnPressedValues
    public override void On_Pressed() {
      string bubbleText;
      if (isLeaving) {
        bubbleText = "[DOCTOR_VISIT_DONE]";
      }
      else {
        // Any care type other than Deworming shows the dentist text.
        bubbleText = careType == HorseCareType.Deworming ? "[DOCTOR_VISIT_WORKING_DEWORMING]" : "[DOCTOR_VISIT_WORKING_DENTIST]";
      }
      Singleton<AvatarSpeech>.Instance.Do_PlayDialogue(this, new Dialogue(new LocString("Localization_Events", bubbleText)), null, true, null);
    }
    #endregion
    void do_WalkToNext() {
      CharacterModel.Do_SetVisible(true);
      CharacterModel.Do_SetInteractable(true);
      if (queue.Count == 0) {
        Do_Despawn();
        return;
      }
      currentVisit = queue.Dequeue();
      // If the stable can't be reached the doctor moves on, and that visit's horses get no care on
      // this path.
      do_WalkToBuilding(_ => on_StableReached(), do_WalkToNext, currentVisit.stable);
    }
    void on_StableReached() {
      CharacterModel.Do_SetVisible(false);
      CharacterModel.Do_SetInteractable(false);
      do_HandleHorse(0);
    }
    /// <summary>
    /// Cares for one horse, then waits 5f through TimeManager before the next index; once past the
    /// last horse, the doctor walks on.
    /// </summary>
    void do_HandleHorse(int index) {
      if (index >= currentVisit.horses.Count) {
        do_WalkToNext();
        return;
      }
      currentVisit.horses[index].Do_SpecialistCare(careType);
      IEnumerator routine = Singleton<TimeManager>.Instance.Routine_InvokeAction(5f, () => do_HandleHorse(index + 1));
      CharacterModel.Do_PlayRoutine(SELTAVEL.CharacterModel.RoutineType.Behaviour, routine);
    }
  }
}
