/*
 * Holds one grid cell for the square-grid search: walkability, penalties for entering it in each
 * direction, and the per-search costs, closed flag and parent link. Nodes are equal when their
 * coordinates match and are ordered so that Heap puts the lowest fCost at its root.
 */
using System;
using UnityEngine;

namespace MHUtils
{
public class PathNodeSqr: IHeapItem<PathNodeSqr>, IComparable<PathNodeSqr>, IEquatable<PathNodeSqr>
{
	#region Public Members
	public int gridX;
	public int gridY;
	public bool isWalkable;

	public int upPenalty;
	public int downPenalty;
	public int rightPenalty;
	public int leftPenalty;

	public int gCost;
	public int hCost;
	public int fCost => gCost + hCost;
	public bool isClosed;
	public int heapIndex { get; set; }
	public Vector2Int gridPosition => new Vector2Int(gridX, gridY);

	public PathNodeSqr parent;

	/// <summary>
	/// Write-only shortcut that sets all four direction penalties to the same value.
	/// </summary>
	public int penalty
	{
		set
		{
			upPenalty = value;
			downPenalty = value;
			rightPenalty = value;
			leftPenalty = value;
		}
	}
	#endregion



	#region Constructor
	public PathNodeSqr(int gridX, int gridY)
	{
		this.gridX = gridX;
		this.gridY = gridY;

		isWalkable = true;
		upPenalty = 0;
		downPenalty = 0;
		rightPenalty = 0;
		leftPenalty = 0;

		gCost = 0;
		hCost = 0;
		isClosed = false;
		heapIndex = 0;
	}
	#endregion



	#region public

	/// <summary>
	/// Reversed order: lower fCost, then lower hCost on ties, compares greater; fCost 30 against 40
	/// returns 40.CompareTo(30) = 1.
	/// </summary>
	public int CompareTo(PathNodeSqr other)
	{
		if(fCost == other.fCost)
		{
			return other.hCost.CompareTo(hCost);
		}

		return other.fCost.CompareTo(fCost);
	}

	public bool Equals(PathNodeSqr other)
	{
		return gridX == other.gridX && gridY == other.gridY;
	}

	public int Get_Distance(PathNodeSqr toNode)
	{
		int xDistance = Mathf.Abs(gridX - toNode.gridX);
		int yDistance = Mathf.Abs(gridY - toNode.gridY);

		int lowestDistance = Mathf.Min(xDistance, yDistance);
		int highestDistance = Mathf.Max(xDistance, yDistance);

		// Octile distance in tenths: dx 3, dy 1 gives 14*1 + 10*2 = 34.
		return 14 * lowestDistance + 10 * (highestDistance - lowestDistance);
	}

	public int Get_MovementPenalty(Vector2Int fromPosition)
	{
		// Named by the direction of travel into this cell: coming from a smaller x means moving
		// right, so rightPenalty applies.
		int horizontalMovementPenalty = fromPosition.x < gridX ? rightPenalty :
										fromPosition.x > gridX ? leftPenalty :
										0;
		int verticalMovementPenalty = fromPosition.y < gridY ? upPenalty :
										fromPosition.y > gridY ? downPenalty :
										0;

		return horizontalMovementPenalty + verticalMovementPenalty;
	}

	public void Do_ResetNode()
	{
		// parent and heapIndex keep their values.
		gCost = 0;
		hCost = 0;
		isClosed = false;
	}
	#endregion
}
}
