/*
 * Keeps a boolean occupancy map over the grid's bounding box, seeded so that cells outside the
 * grid start blocked. Callers then mark single cells or whole areas as blocked and query cells or
 * areas. Grid points are shifted by the minimum grid point to index the array. Anything outside
 * the array reads as blocked, and writes to it are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
	public class GridAreaBlocker
	{
		private Vector2Int minGridPoint;
		private bool[,] blockedGridPoints;

		/// <summary>
		/// Holds every area passed to Do_BlockAreas as given; Do_BlockPoints adds nothing here.
		/// </summary>
		private List<GridArea> blockedAreas = new List<GridArea>();

		public GridAreaBlocker(Grid grid)
		{
			grid.Get_GridInfo(out Vector2Int tempMin, out Vector2Int tempMax);
			Vector2Int tempSize = tempMax - tempMin;

			minGridPoint = tempMin;

			blockedGridPoints = new bool[tempSize.x, tempSize.y];

			Vector2Int tempPoint = default;

			for (int x = 0; x < tempSize.x; x++)
			{
				tempPoint.x = tempMin.x + x;

				for (int y = 0; y < tempSize.y; y++)
				{
					tempPoint.y = tempMin.y + y;

					blockedGridPoints[x, y] = !grid.Get_IsPointWithinGrid(tempPoint);
				}
			}
		}

		public bool Get_IsPointBlocked(Vector2Int gridPoint)
		{
			return get_BlockedValue(gridPoint);
		}

		/// <summary>
		/// Stops at the first blocked cell. An area with a zero size checks no cells and reports
		/// false.
		/// </summary>
		public bool Get_IsAreaBlocked(GridArea gridArea)
		{
			Vector2Int tempPoint = default;

			for (int x = 0; x < gridArea.areaSize.x; x++)
			{
				tempPoint.x = gridArea.gridPosition.x + x;

				for (int y = 0; y < gridArea.areaSize.y; y++)
				{
					tempPoint.y = gridArea.gridPosition.y + y;

					if (get_BlockedValue(tempPoint))
					{
						return true;
					}
				}
			}

			return false;
		}

		public GridArea[] Get_BlockedAreas()
		{
			return blockedAreas.ToArray();
		}

		public void Do_BlockPoints(params Vector2Int[] gridPoints)
		{
			for (int i = 0; i < gridPoints.Length; i++)
			{
				do_SetBlockedValue(gridPoints[i]);
			}
		}

		/// <summary>
		/// Every area is recorded in blockedAreas, even one lying partly outside the map, whose
		/// outside cells are skipped.
		/// </summary>
		public void Do_BlockAreas(params GridArea[] gridAreas)
		{
			blockedAreas.AddRange(gridAreas);

			Vector2Int tempPoint = default;

			for (int i = 0; i < gridAreas.Length; i++)
			{
				for (int x = 0; x < gridAreas[i].areaSize.x; x++)
				{
					tempPoint.x = x;

					for (int y = 0; y < gridAreas[i].areaSize.y; y++)
					{
						tempPoint.y = y;

						do_SetBlockedValue(gridAreas[i].gridPosition + tempPoint);
					}
				}
			}
		}

		public void Do_BlockAreas(params GridObject[] gridObjects)
		{
			GridArea[] gridAreas = new GridArea[gridObjects.Length];
			for (int i = 0; i < gridObjects.Length; i++)
			{
				gridAreas[i] = gridObjects[i].Movement.Get_GridArea();
			}
			Do_BlockAreas(gridAreas);
		}

		private Vector2Int get_ArrayPoint(Vector2Int gridPoint)
		{
			return gridPoint - minGridPoint;
		}

		private bool get_IsValidArrayPoint(Vector2Int arrayPoint)
		{
			return arrayPoint.x >= 0 && arrayPoint.x < blockedGridPoints.GetLength(0) &&
				arrayPoint.y >= 0 && arrayPoint.y < blockedGridPoints.GetLength(1);
		}

		/// <summary>
		/// A point outside the array counts as blocked. With min (-5,-4), grid point (-6,0) maps to
		/// (-1,4) and returns true.
		/// </summary>
		private bool get_BlockedValue(Vector2Int gridPoint)
		{
			Vector2Int arrayPoint = get_ArrayPoint(gridPoint);

			if (!get_IsValidArrayPoint(arrayPoint))
			{
				return true;
			}

			return blockedGridPoints[arrayPoint.x, arrayPoint.y];
		}

		/// <summary>
		/// Returns false and changes nothing for points outside the array.
		/// </summary>
		private bool do_SetBlockedValue(Vector2Int gridPoint)
		{
			Vector2Int arrayPoint = get_ArrayPoint(gridPoint);

			if (!get_IsValidArrayPoint(arrayPoint)) return false;

			blockedGridPoints[arrayPoint.x, arrayPoint.y] = true;

			return true;
		}
	}
}
