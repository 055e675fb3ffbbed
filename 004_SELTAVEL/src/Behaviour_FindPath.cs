/*
 * Moves the character along a path from its current cell to any of its target grid points, and
 * completes when the walk ends. Subclasses may pass null targets and fill targetPositions before
 * starting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL {
public class Behaviour_FindPath : Behaviour {
	protected Vector2Int[] targetPositions;
	protected System.Action onPathFindingError;
	protected bool invertMovementPenalties;

	public Behaviour_FindPath (Vector2Int targetPosition, System.Action onPathFindingError = null, bool invertMovementPenalties = false) {
		this.targetPositions = new Vector2Int[1] {targetPosition};
		this.onPathFindingError = onPathFindingError;
		this.invertMovementPenalties = invertMovementPenalties;
	}

	public Behaviour_FindPath (Vector2Int[] targetPositions, System.Action onPathFindingError = null, bool invertMovementPenalties = false) {
		this.targetPositions = targetPositions;
		this.onPathFindingError = onPathFindingError;
		this.invertMovementPenalties = invertMovementPenalties;
	}

	protected override void do_StartBehaviour () {
		PathFinding.Instance.Do_FindPath (on_PathFound, invertMovementPenalties, character.CharacterModel.Get_GridPosition (), targetPositions);
	}

	private void on_PathFound (IEnumerable<PathNode> path) {
		if (path == null || path.Count () == 0) {
			Debug.LogError ("Behaviour encountered pathfinding error");
			// Finishing comes before the error callback, so the controller has already started its
			// next step when the handler runs.
			do_FinishBehaviour ();
			onPathFindingError?.Invoke ();
			return;
		}
		character.CharacterModel.Do_FollowPath (path, do_FinishBehaviour);
	}
}
}
