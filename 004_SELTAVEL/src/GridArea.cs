/*
 * Describes a rectangle of grid cells by its lower-left cell, its size and a rotation in quarter
 * turns. Corner, middle, cell-list, containment, overlap and outline queries all derive from
 * position and size. Rotating by an odd number of quarter turns swaps width and height, so the
 * same position then covers a transposed rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
	[System.Serializable]
	public struct GridArea
	{
		public Vector2Int gridPosition;
		public Vector2Int areaSize;
		public int gridRotation;

		public GridArea(GridArea gridArea)
		{
			gridPosition = gridArea.gridPosition;
			areaSize = gridArea.areaSize;
			gridRotation = gridArea.gridRotation;
		}

		public GridArea(Vector2Int gridPosition, Vector2Int areaSize)
		{
			this.gridPosition = gridPosition;
			this.areaSize = areaSize;
			gridRotation = 0;
		}

		public GridArea(Vector2Int gridPosition, Vector2Int areaSize, int gridRotation)
		{
			this.gridPosition = gridPosition;
			this.areaSize = areaSize;
			this.gridRotation = gridRotation;
		}

		/// <summary>
		/// Rounds half the size up, so a 3x4 area gives (2,2) and a 5x4 area gives (3,2).
		/// </summary>
		public Vector2Int Get_MiddlePointLocal => new Vector2Int(Mathf.CeilToInt(areaSize.x * 0.5f), Mathf.CeilToInt(areaSize.y * 0.5f));

		public Vector2Int Get_MiddlePointGrid => gridPosition + Get_MiddlePointLocal;
		public Vector2Int Get_BottomLeftPointGrid => gridPosition;
		public Vector2Int Get_BottomRightPointGrid => new Vector2Int(gridPosition.x + areaSize.x - 1, gridPosition.y);
		public Vector2Int Get_TopLeftPointGrid => new Vector2Int(gridPosition.x, gridPosition.y + areaSize.y - 1);
		public Vector2Int Get_TopRightPointGrid => new Vector2Int(gridPosition.x + areaSize.x - 1, gridPosition.y + areaSize.y - 1);

		/// <summary>
		/// Replaces whatever array is passed with a new one of width*height cells, stored row by
		/// row: for size (3,2), cell (2,1) lands at index 1*3+2 = 5.
		/// </summary>
		public void Get_GridPoints(ref Vector2Int[] gridPoints)
		{
			gridPoints = new Vector2Int[areaSize.x * areaSize.y];
			for (int x = 0; x < areaSize.x; x++)
			{
				for (int y = 0; y < areaSize.y; y++)
				{
					gridPoints[y * areaSize.x + x] = new Vector2Int(gridPosition.x + x, gridPosition.y + y);
				}
			}
		}

		public Vector2Int[] Get_GridPoints()
		{
			Vector2Int[] toReturn = null;
			Get_GridPoints(ref toReturn);
			return toReturn;
		}

		/// <summary>
		/// Bounds are half-open: with position (0,0) and size (2,2), (1,1) is inside but (2,0) is
		/// not.
		/// </summary>
		public bool Get_IsPointWithinThisArea(Vector2Int gridPoint)
		{
			return gridPoint.x >= gridPosition.x && gridPoint.x < gridPosition.x + areaSize.x &&
				gridPoint.y >= gridPosition.y && gridPoint.y < gridPosition.y + areaSize.y;
		}

		public bool Get_IsAreaWithinThisArea(GridArea otherArea)
		{
			// For rectangles, containing the other area's first and last cell is enough.
			return Get_IsPointWithinThisArea(otherArea.gridPosition) && Get_IsPointWithinThisArea(otherArea.gridPosition + otherArea.areaSize - Vector2Int.one);
		}

		/// <summary>
		/// Inclusive range test: "top-left" holds the minimum x and maximum y, and "bottom-right"
		/// holds the maximum x and minimum y. Areas sharing even one cell overlap, while merely
		/// adjacent ones do not.
		/// </summary>
		public bool Get_DoesAreaOverlap(GridArea otherArea)
		{
			Vector2Int thisTopLeft = Get_TopLeftPointGrid;
			Vector2Int thisBottomRight = Get_BottomRightPointGrid; 
			Vector2Int otherTopLeft = otherArea.Get_TopLeftPointGrid;
			Vector2Int otherBottomRight = otherArea.Get_BottomRightPointGrid;
			
			if (thisTopLeft.x > otherBottomRight.x || otherTopLeft.x > thisBottomRight.x) return false;
			if (thisBottomRight.y > otherTopLeft.y || otherBottomRight.y > thisTopLeft.y) return false;
			return true;
		}

		/// <summary>
		/// Collects the one-cell ring around the area. Here topLeft is the cell below-left and
		/// bottomRight is the cell above-right. For position (0,0) and size (2,1), the ring spans x
		/// -1..2 and y -1..1, giving 10 cells.
		/// </summary>
		public IEnumerable<Vector2Int> Get_Outline()
		{
			HashSet<Vector2Int> gridPoints = new HashSet<Vector2Int>();
			Vector2Int topLeft = new Vector2Int(gridPosition.x - 1, gridPosition.y - 1);
			Vector2Int bottomRight = gridPosition + areaSize;

			for (int i = 0; i < areaSize.x; i++)
			{
				int x = gridPosition.x + i;
				gridPoints.Add(new Vector2Int(x, topLeft.y));
				gridPoints.Add(new Vector2Int(x, bottomRight.y));
			}

			for (int i = 0; i < areaSize.y; i++)
			{
				int y = gridPosition.y + i;
				gridPoints.Add(new Vector2Int(topLeft.x, y));
				gridPoints.Add(new Vector2Int(bottomRight.x, y));
			}

			gridPoints.Add(topLeft);
			gridPoints.Add(bottomRight);
			gridPoints.Add(new Vector2Int(topLeft.x, bottomRight.y));
			gridPoints.Add(new Vector2Int(bottomRight.x, topLeft.y));

			return gridPoints;
		}

		/// <summary>
		/// Clamps to 0–3 but leaves areaSize untouched, unlike Do_SetRotation.
		/// </summary>
		public void Do_SetRotationValueWithoutRotating(int rotation)
		{
			gridRotation = Mathf.Clamp(rotation, 0, 3);
		}

		public void Do_SetRotation(int rotation)
		{
			rotation = Mathf.Clamp(rotation, 0, 3);
			// Only an odd difference changes orientation, so going from 1 to 3 keeps the size.
			if(Mathf.Abs(rotation - gridRotation) % 2 == 1)
			{
				// Swaps x and y without a temporary: (3,2) becomes x=1, then y=3, then x=2, giving
				// (2,3).
				areaSize.x = areaSize.x - areaSize.y;
				areaSize.y = areaSize.x + areaSize.y;
				areaSize.x = areaSize.y - areaSize.x;
			}
			gridRotation = rotation;
		}

		public void Do_RotateArea()
		{
			if (gridRotation == 3)
			{
				Do_SetRotation(0);
			}
			else
			{
				Do_SetRotation(gridRotation + 1);
			}
		}

		/// <summary>
		/// Compares position and size only, so areas that differ only in rotation count as equal
		/// here.
		/// </summary>
		public bool Equals(GridArea other)
		{
			return gridPosition.x == other.gridPosition.x && gridPosition.y == other.gridPosition.y && areaSize.x == other.areaSize.x && areaSize.y == other.areaSize.y;
		}
	}
}
