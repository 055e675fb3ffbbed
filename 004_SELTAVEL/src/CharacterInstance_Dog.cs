/*
 * Simulates an idle dog in an endless loop. Each round tries a wandering walk, then a straight
 * run, and otherwise plays a random dog action. Every outcome waits a random pause before the next
 * round. Walks and runs build grid paths cell by cell over cells the path finder reports as
 * unblocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
  public class CharacterInstance_Dog : CharacterInstance {
    CharacterModel_Dog dogModel;

    /// <summary>
    /// The model must be a CharacterModel_Dog; otherwise the as-cast leaves dogModel null.
    /// </summary>
    public override void Do_SetModel(CharacterModel characterModel) {
      base.Do_SetModel(characterModel);
      dogModel = characterModel as CharacterModel_Dog;
    }

    #region CharacterInstance_Dog
    public override void Do_StartBehaviour() {
      if (UnityEngine.Random.Range(0, 9) == 3 && do_SleepSimulation()) return;
      // A simulation returns false when it can't build a long enough path, so a failed attempt
      // falls through. Walk and run are each tried on a coin flip, with the random action as the
      // fallback.
      if (FrankRandom.Get_CoinFlip() && do_WalkSimulation()) return;
      if (FrankRandom.Get_CoinFlip() && do_RunSimulation()) return;
      dogModel.Do_PlayRandomDogAction(do_WaitBeforeSimulation);
    }
    /// <summary>
    /// Hearts play after 1f while the beg runs. Interaction stays off until the beg's callback
    /// restores it and resumes the loop.
    /// </summary>
    public void Do_PlayBeg() {
      Coroutines.PlayCoroutine(Singleton<TimeManager>.Instance.Routine_InvokeAction(1f, dogModel.Particles.Do_PlayHearts));
      dogModel.Do_SetInteractable(false);
      dogModel.Do_PlayDogAction(CharacterModel_Dog.ActionType.Beg, true, () => { dogModel.Do_SetInteractable(true); do_WaitBeforeSimulation(); });
    }
    #endregion

    void do_WaitBeforeSimulation() {
      // The pause lasts 0.5f to 2f and runs in the model's Behaviour routine slot.
      IEnumerator routine = Singleton<TimeManager>.Instance.Routine_InvokeAction(UnityEngine.Random.Range(0.5f, 2f), Do_StartBehaviour);
      dogModel.Do_PlayRoutine(SELTAVEL.CharacterModel.RoutineType.Behaviour, routine);
    }

    bool do_SleepSimulation() {
      return false;
      #region WALKSTART
    }

    // START
    bool do_WalkSimulation() {
      int minSteps = 3;
      // Integer Random.Range excludes its maximum, so the walk tries 3 to 14 steps and starts from
      // one of 8 headings; a walk blocked before 3 steps is dropped.
      int steps = UnityEngine.Random.Range(minSteps, 15);
      Vector2Int position = dogModel.Get_GridPosition();
      int direction = UnityEngine.Random.Range(0, 8);
      List<int> tryList = new List<int>();
      List<PathNode> path = new List<PathNode>();

      for (int i = 0; i < steps; i++) {
        if (!get_NewPosition()) break;
      }

      if (path.Count < minSteps) return false;

      dogModel.Do_SetIsRunning(false);
      dogModel.Do_FollowPath(path.ToArray(), () => do_WaitBeforeSimulation());
      return true;

      // Takes the first free neighbour in try-list order and keeps that direction as the new
      // heading. Only the target cell is checked, even on diagonals.
      bool get_NewPosition() {
        do_FillTryList();

        for (int i = 0; i < tryList.Count; i++) {
          int newDirection = get_Direction8Wrapped(tryList[i]);
          Vector2Int newPosition = position + get_Direction8ToVector(newDirection);
          if (get_IsPositionFree(newPosition)) {
            direction = newDirection;
            position = newPosition;
            path.Add(new PathNode(true, position.x, position.y, 0));
            return true;
          }
        }
        return false;
      }
      // Orders candidate turns: usually straight first, then a small turn to one side, a small
      // turn to the other, both sharp turns, and a reversal last. A 1-in-5 roll puts straight
      // after the first small turn. Example: heading 0, coinFlip true and later flips false gives
      // [0, 1, -1, 3, -3, 4], which means up, up-right, up-left, down-right, down-left, down.
      void do_FillTryList() {
        tryList.Clear();
        bool coinFlip = FrankRandom.Get_CoinFlip();
        if (coinFlip) {
          if (FrankRandom.Get_CoinFlip()) tryList.Add(direction + 2);
          else tryList.Add(direction + 1);
        }
        else {
          if (FrankRandom.Get_CoinFlip()) tryList.Add(direction - 2);
          else tryList.Add(direction - 1);
        }
        if (UnityEngine.Random.Range(0, 5) == 2) tryList.Add(direction);
        else tryList.Insert(0, direction);
        if (!coinFlip) {
          if (FrankRandom.Get_CoinFlip()) tryList.Add(direction + 2);
          else tryList.Add(direction + 1);
        }
        else {
          if (FrankRandom.Get_CoinFlip()) tryList.Add(direction - 2);
          else tryList.Add(direction - 1);
        }
        if (coinFlip) {
          tryList.Add(direction + 3);
          tryList.Add(direction - 3);
        }
        else {
          tryList.Add(direction - 3);
          tryList.Add(direction + 3);
        }
        tryList.Add(direction + 4);
      }
    }

    // START
    bool do_RunSimulation() {
      int minSteps = 3;
      // Runs 3 to 10 cells in one fixed direction and stops at the first step that isn't free;
      // fewer than 3 cells means no run.
      int newSteps = UnityEngine.Random.Range(3, 11);
      Vector2Int position = CharacterModel.Get_GridPosition();
      Vector2Int step = get_Direction8ToVector(UnityEngine.Random.Range(0, 8));
      List<PathNode> path = new List<PathNode>();
      for (int i = 0; i < newSteps; i++) {
        if (!get_IsStepFree(position, step)) break;
        position += step;
        path.Add(new PathNode(true, position.x, position.y, 0));
      }

      if (path.Count < minSteps) return false;

      dogModel.Do_SetIsRunning(true);
      dogModel.Do_FollowPath(path.ToArray(), () => do_WaitBeforeSimulation());
      return true;
    }

    #endregion
    #region SimulationHelpers
    void on_Pressed() {
      Do_PlayBeg();
    }
    /// <summary>
    /// A straight step needs its target free, while a diagonal needs both orthogonal cells it cuts
    /// between. Example: from (2,2) by (1,1) checks (3,2) and (2,3). A zero step is never free.
    /// </summary>
    bool get_IsStepFree(Vector2Int fromPosition, Vector2Int direction) {
      int absValues = Mathf.Abs(direction.x) + Mathf.Abs(direction.y);
      if (absValues == 0) return false;
      else if (absValues == 1) return get_IsPositionFree(fromPosition + direction);

      Vector2Int middlePosition1 = new Vector2Int(fromPosition.x + direction.x, fromPosition.y);
      Vector2Int middlePosition2 = new Vector2Int(fromPosition.x, fromPosition.y + direction.y);
      return get_IsPositionFree(middlePosition1) && get_IsPositionFree(middlePosition2);
    }
    bool get_IsPositionFree(Vector2Int position) {
      return !Singleton<PathFinding>.Instance.Get_IsPointBlocked(position);
    }
    Vector2Int get_Direction8ToVector(int direction) {
      // Direction 0 is up and each increment turns 45 degrees clockwise, so adding 4 reverses the
      // heading.
      switch (direction) {
        case 0: return Vector2Int.up;
        case 1: return Vector2Int.up + Vector2Int.right;
        case 2: return Vector2Int.right;
        case 3: return Vector2Int.right + Vector2Int.down;
        case 4: return Vector2Int.down;
        case 5: return Vector2Int.down + Vector2Int.left;
        case 6: return Vector2Int.left;
        case 7: return Vector2Int.left + Vector2Int.up;
        default: return Vector2Int.zero;
      }
    }
    int get_Direction8Wrapped(int direction) {
      // Adds or subtracts 8 once. Try-list values stay within -3 to 11, so one adjustment always
      // lands in 0 to 7.
      if (direction < 0) direction += 8;
      else if (direction >= 8) direction -= 8;
      return direction;
      #endregion
    }
  }
}
