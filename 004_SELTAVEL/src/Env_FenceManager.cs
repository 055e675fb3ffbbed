/*
 * Builds a fence of prefab pieces around a set of grid areas. Do_SetFence first destroys the
 * pieces from the previous build. It then collects the outline points of all the given areas,
 * dropping any that lie on the entrance object's area or inside one of the given areas, and places
 * one piece per remaining point. Each piece's prefab and rotation depend on which of its four
 * neighbours are also fence points. Every spawned piece is parented to this object and kept in
 * fences so the next call can remove it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class Env_FenceManager : MonoBehaviour
    {
        [SerializeField]
        private GridObject entranceArea;
        [SerializeField]
        private GameObject straightPrefab;
        [SerializeField]
        private GameObject cornerPrefab;
        [SerializeField]
        private GameObject endPiece;

        /// <summary>
        /// Every piece spawned by do_BuildFence; do_DestroyFence empties it so each rebuild starts
        /// from nothing.
        /// </summary>
        private List<GameObject> fences = new List<GameObject>();
        public void Do_SetFence(IEnumerable<GridArea> gridAreas)
        {
            // Without this step, repeated calls would stack a new fence on top of the old one.
            do_DestroyFence();

            IEnumerable<Vector2Int> fencePoints = get_FencePoints(gridAreas);
            do_BuildFence(fencePoints);
        }

        private IEnumerable<Vector2Int> get_FencePoints(IEnumerable<GridArea> gridAreas)
        {
            HashSet<Vector2Int> fencePoints = new HashSet<Vector2Int>();
            // This local hides the serialized field of the same name, which is why the field is
            // read through this; from here on entranceArea means the entrance object's grid area.
            GridArea entranceArea = this.entranceArea.Movement.Get_GridArea();

            foreach (GridArea gridArea in gridAreas)
            {
                foreach (Vector2Int point in gridArea.Get_Outline())
                {
                    if (get_IsValidFencePosition(point))
                    {
                        fencePoints.Add(point);
                    }
                }
            }

            return fencePoints;

            // Local function that reads fencePoints and gridAreas from the enclosing method, so
            // its duplicate check sees points added earlier in the same loop.
            bool get_IsValidFencePosition(Vector2Int point)
            {
                // No fence surrounding gate.
                if (entranceArea.Get_IsPointWithinThisArea(point))
                {
                    return false;
                }

                // No fence on already placed fences.
                if (fencePoints.Contains(point))
                {
                    return false;
                }

                // No fence in between connected FarmPlots.
                foreach (GridArea gridArea in gridAreas)
                {
                    if (gridArea.Get_IsPointWithinThisArea(point))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        private void do_BuildFence(IEnumerable<Vector2Int> fencePoints)
        {
            foreach (Vector2Int point in fencePoints)
            {
                // Each neighbour test is a lookup in the same point set, so a piece only connects
                // to pieces from this build.
                bool north = fencePoints.Contains(point + Vector2Int.up);
                bool east = fencePoints.Contains(point + Vector2Int.right);
                bool south = fencePoints.Contains(point + Vector2Int.down);
                bool west = fencePoints.Contains(point + Vector2Int.left);

                // The branches test north, then east, then south, and the first match wins. North
                // and east give a corner at 0, north and south a straight turned once, north and
                // west a corner at 3, east and south a corner at 1, east and west a straight at 0,
                // and south and west a corner at 2. A point with three or four neighbours takes
                // the first pairing, so north, east and south gives the corner at 0.
                if (north == true)
                {
                    if (east == true)
                    {
                        create_Piece(cornerPrefab, point, 0);
                    }
                    else if (south == true)
                    {
                        create_Piece(straightPrefab, point, 1);
                    }
                    else if (west == true)
                    {
                        create_Piece(cornerPrefab, point, 3);
                    }
                    else
                    {
                        create_Piece(endPiece, point, 0);
                    }
                }
                else if (east == true)
                {
                    if (south == true)
                    {
                        create_Piece(cornerPrefab, point, 1);
                    }
                    else if (west == true)
                    {
                        create_Piece(straightPrefab, point, 0);
                    }
                    else
                    {
                        create_Piece(endPiece, point, 1);
                    }
                }
                else if (south == true)
                {
                    if (west == true)
                    {
                        create_Piece(cornerPrefab, point, 2);
                    }
                    else
                    {
                        create_Piece(endPiece, point, 2);
                    }
                }
                else
                {
                    // Reached with only a west neighbour or with none, so an isolated point also
                    // becomes an end piece turned three times.
                    create_Piece(endPiece, point, 3);
                }

                void create_Piece(GameObject prefab, Vector2Int gridPos, int angle)
                {
                    GameObject newPiece = GameObject.Instantiate(prefab, transform);
                    fences.Add(newPiece);

                    Vector3 position = MHUtils.Singleton<GridManager>.Instance.Get_GridPositionToWorldPosition(gridPos, true);
                    newPiece.transform.localPosition = position;
                    // angle counts quarter turns about the vertical axis: 1 gives 90 degrees and 3
                    // gives 270.
                    newPiece.transform.localEulerAngles = new Vector3(0, angle * 90, 0);
                }
            }
        }

        private void do_DestroyFence()
        {
            foreach (GameObject fence in fences)
            {
                // Unity destroys these at the end of the frame, so the old pieces can still exist
                // briefly while the new ones are built.
                Destroy(fence.gameObject);
            }
            fences.Clear();
        }
    }
}
