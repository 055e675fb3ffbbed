/*
 * Switches a wall piece on or off from two inputs: whether the interior is shown and the current
 * rotation index. Do_SetInteriorVisible and On_Rotate each store their input in a flag and then
 * re-evaluate, so either can be called first. The re-evaluation also reads the shared
 * WallState.state. Inspector buttons fill visibleFromRotation with preset patterns for each wall
 * side and corner.
 */
using MHUtils;
using NaughtyAttributes;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class GridWall : MonoBehaviour, IRotatable
    {
        // -KeyPoint- Subtypes
        public enum WallType { HighWall, LowWall }



        // -KeyPoint- Variables
        [SerializeField]
        private WallType wallType;
        [SerializeField]
        private bool isInterior;
        [SerializeField]
        private bool[] visibleFromRotation = new bool[4];
        /// <summary>
        /// Both flags start false, so before the first On_Rotate a Hybrid state hides the wall.
        /// </summary>
        private bool isInteriorVisible = false;
        private bool isVisibleFromRotation = false;



        // -KeyPoint- Methods
        public void Do_SetInteriorVisible(bool isVisible)
        {
            // Set flag
            isInteriorVisible = isVisible;

            // Force re-evaluation of visibility
            do_SetVisible();
        }

        public void On_Rotate(int rotation)
        {
            // Set flag
            isVisibleFromRotation = visibleFromRotation[rotation];

            // Force re-evaluation of visibility
            do_SetVisible();
        }

        private void do_SetVisible()
        {
            // If we are showing interior
            if (isInteriorVisible)
            {
                // Each case returns. A state value with no case here leaves the active state
                // unchanged.
                switch(WallState.state)
                {
                    case WallState.Value.FullDown:
                        // Only render low walls
                        gameObject.SetActive(wallType == WallType.LowWall);
                        return;

                    case WallState.Value.Hybrid:
                        // Show based on if we are visible from current rotation
                        gameObject.SetActive(isVisibleFromRotation);
                        return;

                    // Interior should NOT be visible when in full up
                    case WallState.Value.FullUp:
                        // Only logs; the active state stays as it was.
                        Debug.LogError("Interior should not be visible");
                        return;
                }
            }
            // If we are NOT showing interior
            else
            {
                // Only render non-interior walls
                gameObject.SetActive(!isInterior);
            }
        }



        // -KeyPoint- Editor only
        private void do_SaveIfUnity()
        {
        }


        // -KeyPoint- High walls
        [Button("Wall - High - North")]
        private void do_SetNorthWall()
        {
            do_SaveIfUnity();
            // High walls are visible from two adjacent rotations: North from 0 and 1, East from 1
            // and 2, South from 2 and 3, West from 3 and 0. These presets change only the array,
            // so the object updates at the next On_Rotate.
            visibleFromRotation = new bool[] { true, true, false, false };
        }

        [Button("Wall - High - East")]
        private void do_SetEastWall()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { false, true, true, false };
        }

        [Button("Wall - High - South")]
        private void do_SetSouthWall()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { false, false, true, true };
        }

        [Button("Wall - High - West")]
        private void do_SetWestWall()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { true, false, false, true };
        }

        // -KeyPoint- Low walls
        [Button("Wall - Low - North")]
        private void do_SetNorthInsideWall()
        {
            // Low walls reuse the opposite side's high preset, so low North shows from rotations 2
            // and 3.
            do_SetSouthWall();
        }

        [Button("Wall - Low - East")]
        private void do_SetEastInsideWall()
        {
            do_SetWestWall();
        }

        [Button("Wall - Low - South")]
        private void do_SetSouthInsideWall()
        {
            do_SetNorthWall();
        }

        [Button("Wall - Low - West")]
        private void do_SetWestInsideWall()
        {
            do_SetEastWall();
        }

        // -KeyPoint- High corners
        [Button("Corner - High - North East")]
        private void do_SetNorthEastCorner()
        {
            do_SaveIfUnity();
            // High corners are visible from three rotations. North East is hidden only at 3, South
            // East at 0, South West at 1 and North West at 2.
            visibleFromRotation = new bool[] { true, true, true, false };
        }

        [Button("Corner - High - South East")]
        private void do_SetSouthEastCorner()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { false, true, true, true };
        }

        [Button("Corner - High - South West")]
        private void do_SetSouthWestCorner()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { true, false, true, true };
        }

        [Button("Corner - High - North West")]
        private void do_SetNorthWestCorner()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { true, true, false, true };
        }

        // -KeyPoint- Low corners
        [Button("Corner - Low - North East")]
        private void do_SetNorthEastInsideCorner()
        {
            // Low corners are visible from a single rotation: North East at 3, South East at 0,
            // South West at 1 and North West at 2. Each is exactly the rotation where the matching
            // high corner is hidden.
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { false, false, false, true };
        }

        [Button("Corner - Low - South East")]
        private void do_SetSouthEastInsideCorner()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { true, false, false, false };
        }

        [Button("Corner - Low - South West")]
        private void do_SetSouthWestInsideCorner()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { false, true, false, false };
        }

        [Button("Corner - Low - North West")]
        private void do_SetNorthWestInsideCorner()
        {
            do_SaveIfUnity();
            visibleFromRotation = new bool[] { false, false, true, false };
        }

    }
}
