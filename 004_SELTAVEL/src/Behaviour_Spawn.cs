/*
 * Starts a character walking a spawn path and hands the path's end point to the base path-finding
 * behaviour as its only target. The path comes from preset targets if any are set. Otherwise it
 * comes from a reserved character slot or from the spawner's entrance, and in those two cases the
 * character is first snapped to the path's start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
  public class Behaviour_Spawn : Behaviour_FindPath {
    bool occupyCharacterSlot;

    #region Behaviour_Spawn
    public Behaviour_Spawn(bool occupyCharacterSlot) : base(null, null) {
      targetPositions = null;
      this.occupyCharacterSlot = occupyCharacterSlot;
    }
    protected override void do_StartBehaviour() {
      IEnumerable<Vector2Int> spawnPath;
      if (targetPositions != null && targetPositions.Length > 0) {
        spawnPath = Singleton<PathFinding>.Instance.Do_FindSimplePath(character.CharacterModel.Get_GridPosition(), targetPositions.First(), false);
      }
      else if (occupyCharacterSlot) {
        Singleton<CharacterSpawner>.Instance.Do_RequestCharacterSlot(character, out spawnPath);
        character.CharacterModel.Do_SnapToGridPosition(spawnPath.First());
      }
      else {
        Singleton<CharacterSpawner>.Instance.Get_EntrancePath(out spawnPath);
        character.CharacterModel.Do_SnapToGridPosition(spawnPath.First());
      }
      // First and Last throw on an empty sequence, so every branch needs a path of at least one
      // point.
      targetPositions = new Vector2Int[] { spawnPath.Last() };
      base.do_StartBehaviour();
    }
    #endregion
  }
}
