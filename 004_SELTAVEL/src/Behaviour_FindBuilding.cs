/*
 * A path step whose targets are the entrance grid points of one or more buildings. When movement
 * ends, it looks for a building with an entrance on the character's grid cell. It reports that
 * building through onBuildingReached and turns the character toward its middle point, then
 * completes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL {
public class Behaviour_FindBuilding : Behaviour_FindPath {
    private IEnumerable<Instance_Building> buildings;
    private System.Action<Instance_Building> onBuildingReached;

    public Behaviour_FindBuilding (Instance_Building building, System.Action<Instance_Building> onBuildingReached, System.Action onPathFindingError = null, bool invertMovementPenalties = false) : base (null, onPathFindingError, invertMovementPenalties) {
        buildings = new Instance_Building[] {building};
        this.onBuildingReached = onBuildingReached;
    }

    public Behaviour_FindBuilding (Instance_Building[] buildings, System.Action<Instance_Building> onBuildingReached, System.Action onPathFindingError = null, bool invertMovementPenalties = false) : base (null, onPathFindingError, invertMovementPenalties) {
        this.buildings = buildings;
        this.onBuildingReached = onBuildingReached;
    }

    public Behaviour_FindBuilding (System.Type buildingType, System.Action<Instance_Building> onBuildingReached, System.Action onPathFindingError = null, bool invertMovementPenalties = false) : base (null, onPathFindingError, invertMovementPenalties) {
        // The building list for a type is fetched here, at construction; entrances are read only
        // at start.
        BuildingManager.Instance.Get_Buildings (out buildings, buildingType);
        this.onBuildingReached = onBuildingReached;
    }

    #region Behaviour
    protected override void do_StartBehaviour () {
        List<Vector2Int> list = new List<Vector2Int> ();
        IEnumerable<Vector2Int> entrances;
        // Buildings without entrances are skipped; if none of them has any, the target array is
        // empty.
        foreach (Instance_Building building in buildings) {
            building.Get_EntranceGridPoints (out entrances);
            if (entrances == null || entrances.Count () == 0)
                continue;
            list.AddRange (entrances);
        }
        targetPositions = list.ToArray ();
        base.do_StartBehaviour ();
    }

    /// <summary>
    /// This also runs after a pathfinding error, so the callback depends only on where the
    /// character stands; the first matching building wins.
    /// </summary>
    protected override void do_FinishBehaviour () {
        Vector2Int charPos = character.CharacterModel.Get_GridPosition ();
        IEnumerable<Vector2Int> entrances;
        foreach (Instance_Building building in buildings) {
            building.Get_EntranceGridPoints (out entrances);
            if (entrances.Contains (charPos)) {
                // The callback runs before the controller learns of completion, so any steps it
                // enqueues are appended behind this one.
                onBuildingReached?.Invoke (building);
                character.CharacterModel.Do_Turn (building.Movement.Get_MiddlePoint ().position);
                break;
            }
        }
        base.do_FinishBehaviour ();
    }
    #endregion Behaviour
}
}
