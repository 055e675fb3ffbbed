/*
 * Global wall display mode with three values, stored in PlayerPrefs. Every set raises
 * onStateChange, even when the value is unchanged; within this class, only toggling saves.
 * Toggling cycles FullDown, Hybrid, FullUp and back to FullDown. Reading the prefs falls back to
 * Hybrid and does not write back.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL {
public static class WallState {
  public enum Value {FullDown, Hybrid, FullUp}

  private const string playerPrefKey = "wallstate";
  private const int valueCount = 3;

  public static Value state {get; private set;} = Value.Hybrid;
  public static UnityEvent<Value> onStateChange {get; private set;} = new UnityEvent<Value> ();

  public static void Do_ReadPlayerPrefs () {
    Do_SetWallState ((Value)PlayerPrefs.GetInt (playerPrefKey, (int)Value.Hybrid), false);
  }

  public static void Do_SetWallState (bool readFromPrefs, Value defaultState) {
    if (readFromPrefs) {
      Do_ReadPlayerPrefs ();
      return;
    }
    Do_SetWallState (defaultState, false);
  }

  public static void Do_SetWallState (Value wallState, bool saveState) {
    state = wallState;
    onStateChange?.Invoke (wallState);
    if (saveState == false)
      return;
    PlayerPrefs.SetInt (playerPrefKey, (int)state);
  }

  public static void Do_ToggleWallState () {
    int nextState = (int)state + 1;
    if (nextState >= valueCount)
      nextState = 0;
    Do_SetWallState ((Value)nextState, true);
  }
}
}
