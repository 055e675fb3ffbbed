/*
 * Base for hired employees that keeps their EmployeeData_Hired and offers helpers for complaining,
 * leaving, failing and timed waits. These helpers share timedActionToken, and each new timed
 * action cancels the one still pending.
 */
using System;
using UnityEngine;
using MHUtils;

namespace SELTAVEL {
  public abstract class CharacterInstance_Employee : CharacterInstance_Human {
    #region Fields
    EmployeeData_Hired employeeData;
    #endregion

    #region Properties
    public EmployeeData_Hired EmployeeData { get { return employeeData; } }
    #endregion

    #region CharacterInstance_Employee
    public virtual void Do_SetEmployeeData(EmployeeData_Hired employeeData) {
      this.employeeData = employeeData;
    }
    #endregion
    #region Simulation
    protected void sim_NoWorkComplain() {
      timedActionToken?.Do_Cancel();
      CharacterModel.Do_SetExclemationState(ExclemationState.Orange);
      dialogue = new Dialogue(new LocString("Localization_Employees", "[EMPLOYEE_NOWORK]"));
      onDialogueFinished = sim_NoWorkLeave;
      // Leaving follows whichever comes first: the dialogue ending, or a deadline two hours later
      // at the same minute step. sim_NoWorkLeave cancels the token, so finishing the dialogue
      // stops the timer.
      GameTime giveUpTime = new GameTime(Singleton<TimeManager>.Instance.CurrentTime.Hour + 2, Singleton<TimeManager>.Instance.CurrentTime.MinuteStep);
      timedActionToken = Singleton<TimeManager>.Instance.timedActionKeeper.Get_TimedAction(giveUpTime, sim_NoWorkLeave);
    }

    protected void sim_NoWorkLeave() {
      timedActionToken?.Do_Cancel();
      dialogue = null;
      CharacterModel.Do_SetExclemationState(ExclemationState.NONE);
      Do_Despawn();
    }

    protected void sim_Error() {
      CharacterModel.Do_SetExclemationState(ExclemationState.Red);
      dialogue = new Dialogue(new LocString("Localization", "[ERROR]"));
      // The error dialogue stays until the despawn's completion callback clears it.
      Do_Despawn(() => {
        dialogue = null;
      });
    }

    protected void sim_WaitMinuteSteps(int minuteSteps, bool becomeInvisible, System.Action onComplete) {
      if (becomeInvisible) {
        CharacterModel.Do_SetVisible(false);
        // The original callback is captured before onComplete is replaced, so the wrapper shows
        // the model again and then calls it. Calling onComplete inside the wrapper would call the
        // wrapper itself.
        var oldOnComplete = onComplete;
        onComplete = () => { 
          CharacterModel.Do_SetVisible(true);
          oldOnComplete?.Invoke();
        };
      }
      timedActionToken?.Do_Cancel();
      GameTime giveUpTime = new GameTime(Singleton<TimeManager>.Instance.CurrentTime.Hour, Singleton<TimeManager>.Instance.CurrentTime.MinuteStep);
      giveUpTime.Do_AddMinuteSteps(minuteSteps);
      timedActionToken = Singleton<TimeManager>.Instance.timedActionKeeper.Get_TimedAction(giveUpTime, onComplete);
    }
    #endregion
  }
}
