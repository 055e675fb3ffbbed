/*
 * Runs one A* search over a caller-owned rectangular grid of PathNodeSqr, stepping in eight
 * directions. Do_FindPath validates the job, seeds a Heap with the start node and expands the
 * cheapest open node until it reaches any target. It then follows parent links into foundPath. The
 * search spreads over frames, pausing whenever its expansion count reaches the static
 * allowedSteps. Costs, parents and closed flags are written into the shared nodes and are not
 * cleared by the job.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MHUtils
{
public class PathFindingJobSqr
{
	/// <summary>
	/// Shared by all jobs but compared with each job's own completedSteps, which never resets, so
	/// it must be raised from outside for a paused job to go on; at 100 a job expands 100 nodes,
	/// then waits.
	/// </summary>
	public static int allowedSteps;

	private int completedSteps;
	public Vector2Int fromPosition;
	public Vector2Int[] toPositions;
	public PathNodeSqr[] foundPath;
	public bool hasFoundPath;
	/// <summary>
	/// Setting this false from outside ends the search with false at its next loop pass.
	/// </summary>
	public bool isSearching;

	private Vector2Int minGridPoint;
	private Vector2Int maxGridPoint;
	private PathNodeSqr[,] pathNodes;
	private PathNodeSqr _startNode;
	private PathNodeSqr[] _endNodes;
	private Heap<PathNodeSqr> _openNodes;
	private PathNodeSqr _currentNode;
	private PathNodeSqr _neighbor;



	public PathFindingJobSqr(Vector2Int fromPosition, Vector2Int toPosition, Vector2Int minGridPoint, PathNodeSqr[,] pathNodes)
	{
		this.fromPosition = fromPosition;
		toPositions = new[] { toPosition };
		this.minGridPoint = minGridPoint;
		this.pathNodes = pathNodes;
		// Exclusive bound: minGridPoint (-5,0) with a 10x4 array gives (5,4), so x runs from -5 to
		// 4.
		maxGridPoint = new Vector2Int(minGridPoint.x + pathNodes.GetLength(0), minGridPoint.y + pathNodes.GetLength(1));
	}



	public async Awaitable<bool> Do_FindPath()
	{
		hasFoundPath = false;
		isSearching = true;

		if(!get_IsValidJob())
		{
			isSearching = false;
			return false;
		}

		_openNodes = new Heap<PathNodeSqr>(pathNodes.GetLength(0) * pathNodes.GetLength(1));
		_openNodes.Do_Add(_startNode);

		while(_openNodes.Get_Count() > 0)
		{
			if(!isSearching)
				return false;

			while(allowedSteps <= completedSteps)
				await Awaitable.NextFrameAsync();

			_currentNode = _openNodes.Do_RemoveFirst();
			_currentNode.isClosed = true;

			if(get_IsEndNode(_currentNode))
			{
				do_RetracePath();
				hasFoundPath = true;
				isSearching = false;
				return true;
			}

			do_CheckDirectNeighbor(Vector2Int.up);
			do_CheckDirectNeighbor(Vector2Int.right);
			do_CheckDirectNeighbor(Vector2Int.down);
			do_CheckDirectNeighbor(Vector2Int.left);

			do_CheckDiagonalNeighbor(Vector2Int.up, Vector2Int.right);
			do_CheckDiagonalNeighbor(Vector2Int.right, Vector2Int.down);
			do_CheckDiagonalNeighbor(Vector2Int.down, Vector2Int.left);
			do_CheckDiagonalNeighbor(Vector2Int.left, Vector2Int.up);

			completedSteps++;
		}

		Debug.LogError("Could not find path");
		isSearching = false;
		return false;
	}

	private bool get_IsValidJob()
	{
		if(pathNodes == null)
		{
			Debug.LogError($"Invalid path nodes: {pathNodes}");
			return false;
		}

		if(pathNodes.GetLength(0) == 0 || pathNodes.GetLength(1) == 0)
		{
			Debug.LogError($"Invalid path nodes size: {pathNodes.GetLength(0)}, {pathNodes.GetLength(1)}");
			return false;
		}

		// Also assigns _startNode; a start cell left closed by an earlier search fails here.
		if(!get_PathNode(fromPosition, out _startNode))
		{
			Debug.Log(_startNode?.isWalkable);
			Debug.Log(_startNode?.isClosed);
			Debug.LogError($"Invalid start position: {fromPosition}");
			return false;
		}
		if(!_startNode.isWalkable)
		{
			Debug.LogError($"Start node is not walkable");
			return false;
		}

		var endNodes = new List<PathNodeSqr>();
		foreach(var toPosition in toPositions)
		{
			// Targets outside the grid, unwalkable or closed are dropped; _currentNode serves only
			// as scratch and is cleared after.
			if(get_PathNode(toPosition, out _currentNode))
				endNodes.Add(_currentNode);
		}
		_endNodes = endNodes.ToArray();
		_currentNode = null;
		if(_endNodes.Length == 0)
		{
			Debug.LogError($"No valid end nodes: {toPositions.Length}");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Out of bounds yields null; an in-bounds cell is returned even when the walkable or closed
	/// test fails, and performClosedCheck false ignores the closed flag.
	/// </summary>
	private bool get_PathNode(Vector2Int gridPosition, out PathNodeSqr pathNode, bool performClosedCheck = true)
	{
		if(gridPosition.x < minGridPoint.x || gridPosition.y < minGridPoint.y ||
			gridPosition.x >= maxGridPoint.x || gridPosition.y >= maxGridPoint.y)
		{
			pathNode = null;
			return false;
		}

		pathNode = pathNodes[gridPosition.x - minGridPoint.x, gridPosition.y - minGridPoint.y];

		return pathNode != null && pathNode.isWalkable &&
				(!performClosedCheck || !pathNode.isClosed);
	}

	private bool get_IsEndNode(PathNodeSqr pathNode)
	{
		foreach(var endNode in _endNodes)
			if(endNode.Equals(pathNode))
				return true;

		return false;
	}

	private void do_CheckDirectNeighbor(Vector2Int direction)
	{
		if(!get_PathNode(_currentNode.gridPosition + direction, out _neighbor))
			return;

		// Cost adds 10 straight or 14 diagonal plus the neighbor's entry penalty: gCost 20 moving
		// right into rightPenalty 5 gives 35. An open neighbor changes only if this is strictly
		// cheaper; hCost is the distance to the nearest target.
		int newMovementCostToNeighbor = _currentNode.gCost + _currentNode.Get_Distance(_neighbor) + _neighbor.Get_MovementPenalty(_currentNode.gridPosition);
		if(newMovementCostToNeighbor >= _neighbor.gCost && _openNodes.Get_Contains(_neighbor))
			return;

		_neighbor.gCost = newMovementCostToNeighbor;
		_neighbor.hCost = int.MaxValue;
		foreach(var endNode in _endNodes)
			_neighbor.hCost = Mathf.Min(_neighbor.hCost, _neighbor.Get_Distance(endNode));
		_neighbor.parent = _currentNode;

		// Do_UpdateItem only sifts up, which fits because an open node only gets here with a lower
		// cost.
		if(_openNodes.Get_Contains(_neighbor))
			_openNodes.Do_UpdateItem(_neighbor);
		else
			_openNodes.Do_Add(_neighbor);
	}

	private void do_CheckDiagonalNeighbor(Vector2Int directionA, Vector2Int directionB)
	{
		if(!get_PathNode(_currentNode.gridPosition + directionA + directionB, out _neighbor))
			return;
		// Both orthogonal cells beside the diagonal must be walkable, closed or not, so the step
		// never cuts a blocked corner; the penalty sums the horizontal and vertical ones.
		if(!get_PathNode(_currentNode.gridPosition + directionA, out _, false) ||
		  !get_PathNode(_currentNode.gridPosition + directionB, out _, false))
			return;

		int newMovementCostToNeighbor = _currentNode.gCost + _currentNode.Get_Distance(_neighbor) + _neighbor.Get_MovementPenalty(_currentNode.gridPosition);
		if(newMovementCostToNeighbor >= _neighbor.gCost && _openNodes.Get_Contains(_neighbor))
			return;

		_neighbor.gCost = newMovementCostToNeighbor;
		_neighbor.hCost = int.MaxValue;
		foreach(var endNode in _endNodes)
			_neighbor.hCost = Mathf.Min(_neighbor.hCost, _neighbor.Get_Distance(endNode));
		_neighbor.parent = _currentNode;

		if(_openNodes.Get_Contains(_neighbor))
			_openNodes.Do_UpdateItem(_neighbor);
		else
			_openNodes.Do_Add(_neighbor);
	}

	private void do_RetracePath()
	{
		// Collects nodes from the reached target back to, but not including, the start, then
		// reverses them; if the start is a target the path is empty.
		var path = new HashSet<PathNodeSqr>();

		while(_currentNode != _startNode)
		{
			path.Add(_currentNode);
			_currentNode = _currentNode.parent;
		}
		foundPath = path.Reverse().ToArray();
	}
}
}
