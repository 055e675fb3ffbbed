/*
 * A grid made of rectangular areas, with no duplicates. It can report its bounds and test whether
 * points or whole areas fall inside the union of those areas.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL {
    public struct Grid {
        HashSet<GridArea> areas;

        public Grid(GridArea area) {
            this.areas = new HashSet<GridArea> { area };
        }

        public Grid(IEnumerable<GridArea> areas) {
            this.areas = areas.ToHashSet();
        }

        /// <summary>
        /// The bounds start at zero and always include the origin. For example, one area at (2,3)
        /// with size (4,1) gives min (0,0) and max (6,4). The method always returns true.
        /// </summary>
        public bool Get_GridInfo(out Vector2Int minPoint, out Vector2Int maxPoint) {
            minPoint = Vector2Int.zero;
            maxPoint = Vector2Int.zero;

            foreach (var area in this.areas) {
                minPoint.x = Mathf.Min(minPoint.x, area.gridPosition.x);
                minPoint.y = Mathf.Min(minPoint.y, area.gridPosition.y);

                maxPoint.x = Mathf.Max(maxPoint.x, area.gridPosition.x + area.areaSize.x);
                maxPoint.y = Mathf.Max(maxPoint.y, area.gridPosition.y + area.areaSize.y);
            }

            return true;
        }

        public IEnumerable<GridArea> Get_GridAreas() {
            return areas;
        }

        /// <summary>
        /// An area counts as inside when each of its grid points lies in some area of this grid.
        /// The points may fall in different areas.
        /// </summary>
        public bool Get_IsAreaWithinGrid(GridArea area) {
            var points = area.Get_GridPoints();
            return Get_ArePointsWithinGrid(points);
        }

        public bool Get_ArePointsWithinGrid(IEnumerable<Vector2Int> points) {
            foreach (var point in points) {
                if (Get_IsPointWithinGrid(point) == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the areas one by one and stops at the first that contains the point. An empty
        /// grid contains no points.
        /// </summary>
        public bool Get_IsPointWithinGrid(Vector2Int point) {
            foreach (var area in this.areas) {
                if (area.Get_IsPointWithinThisArea(point))
                    return true;
            }
            return false;
        }
    }
}
