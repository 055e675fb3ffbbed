/*
 * Drives a boarding customer who visits each stable that holds one of their horses. At each stable
 * the customer disappears inside for a time that grows with the horse count, comes back out and
 * moves on. The customer despawns once no stable is left or a walk fails. The stable-to-count
 * dictionary is the state these steps share, and each step starts the next through callbacks and
 * model routines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using MHUtils;

namespace SELTAVEL {
  public class CharacterInstance_Customer_Pension : CharacterInstance_Customer {
    Dictionary<Instance_Stable, int> stableQueue = new Dictionary<Instance_Stable, int>();

    #region CharacterInstance_Customer_Pension
    public override void Do_StartBehaviour() {
      do_PopulateStableQueue();
      Do_Spawn(false, do_VisitNextStable);
    }

    /// <summary>
    /// Groups the customer's horses by stable, skipping null IDs and horses that have no instance
    /// or no stable. Example: two horses in one stable and one in another give counts 2 and 1.
    /// </summary>
    void do_PopulateStableQueue() {
      for (int i = 0; i < customer.HorseCount; i++) {
        ID horseId = customer.Get_HorseID(i);
        if (!horseId.Get_IsNull()) {
          if (Singleton<HorseManager>.Instance.Get_Instance(horseId, out Instance_Horse horse) && horse.Get_Stable(out Instance_Stable stable)) {
            if (stableQueue.ContainsKey(stable)) stableQueue[stable]++;
            else stableQueue.Add(stable, 1);
          }
        }
      }
    }

    void do_VisitNextStable() {
      if (stableQueue.Count == 0) {
        do_Leave();
        return;
      }
      // Takes whichever entry the dictionary enumerates first and removes it before walking, so
      // the same stable is never visited twice.
      KeyValuePair<Instance_Stable, int> kvPair = stableQueue.ElementAt(0);
      Instance_Stable stable = kvPair.Key;
      int horseCount = kvPair.Value;
      stableQueue.Remove(stable);
      do_WalkToBuilding(building => do_StepInside(building, horseCount), do_Leave, stable);
    }
    void do_StepInside(Instance_Building building, int horseCount) {
      CharacterModel.Do_Turn(building.Movement.Get_MiddlePoint().position, () => {
        IEnumerator routine = Singleton<TimeManager>.Instance.Routine_InvokeAction(1f, () => do_WaitInside(horseCount));
        CharacterModel.Do_PlayRoutine(SELTAVEL.CharacterModel.RoutineType.Behaviour, routine);
      });
      
    }
    void do_WaitInside(int horseCount) {
      CharacterModel.Do_SetVisible(false);
      // Each horse adds 12 waiting steps, so a stable holding 2 of the customer's horses keeps the
      // customer inside for 24.
      IEnumerator routine = Singleton<TimeManager>.Instance.Routine_WaitSteps(12 * horseCount, do_StepOutside);
      CharacterModel.Do_PlayRoutine(SELTAVEL.CharacterModel.RoutineType.Behaviour, routine);
    }

    void do_StepOutside() {
      CharacterModel.Do_SetVisible(true);
      // Rotates the model by 180 degrees so it faces away from the stable as it steps out.
      Vector3 euler = CharacterModel.transform.localEulerAngles;
      euler.y += 180f;
      CharacterModel.transform.localEulerAngles = euler;
      IEnumerator routine = Singleton<TimeManager>.Instance.Routine_InvokeAction(2f, do_VisitNextStable);
      CharacterModel.Do_PlayRoutine(SELTAVEL.CharacterModel.RoutineType.Behaviour, routine);
    }

    void do_Leave() {
      Do_Despawn();
    }
    #endregion
  }
}
