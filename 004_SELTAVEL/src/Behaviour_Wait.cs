/*
 * Finishes a behaviour after a countdown that runs as a coroutine; pausing stops the coroutine.
 */
using System.Collections;
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
  public class Behaviour_Wait : Behaviour {
    float time;
    Coroutine routine;

    #region Behaviour_Wait
    public Behaviour_Wait(float time) {
      this.time = time;
    }

    public override void Do_PauseBehaviour() {
      base.Do_PauseBehaviour();
      if (routine == null) return;
      Coroutines.StopCoroutine(routine);
      routine = null;
    }

    protected override void do_StartBehaviour() {
      routine = Coroutines.PlayCoroutine(routine_Wait());
    }
    IEnumerator routine_Wait() {
      while(time > 0f) {
        // The countdown subtracts Unity's frame delta without scaling it by TimeMultiplier. The
        // multiplier and the pause flag only decide whether a frame counts. Because the time field
        // itself shrinks, a restart resumes from whatever time is left.
        if (!Singleton<TimeManager>.Instance.IsTimePaused && Singleton<TimeManager>.Instance.TimeMultiplier > 0f) time -= Time.deltaTime;
        yield return null;
      }
      do_FinishBehaviour();
    }
    #endregion
  }
}
