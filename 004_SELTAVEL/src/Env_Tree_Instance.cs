/*
 * Controls one tree's placement, seasonal look and visibility. It positions, scales and rotates
 * itself, shows exactly one seasonal child, and hides itself when any overlapping sub-grid has
 * been unlocked.
 */
using MHUtils;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class Env_Tree_Instance : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] seasonalVersions;
        [SerializeField]
        private GridSubPlane[] overlappingSubGrids;

        public void Do_SetSeason(int season)
        {
            foreach (GameObject seasonalVersion in seasonalVersions)
            {
                seasonalVersion.SetActive(false);
            }
            // Every version is turned off first so that only the one at index season stays active;
            // season must be a valid index into seasonalVersions.
            seasonalVersions[season].SetActive(true);
        }

        public void Do_SetRandomAngle()
        {
            Vector3 angles = transform.localEulerAngles;
            angles.y = Random.Range(0f, 360f);
            // Only the y angle is randomised; the x and z tilt are kept.
            transform.localEulerAngles = angles;
        }

        public void Do_SetScale(Vector3 scale)
        {
            transform.localScale = scale;
        }

        public void Do_SetPosition(Vector2 position)
        {
            // The 2D position maps to local x and z, with height fixed at 0.
            transform.localPosition = new Vector3(position.x, 0, position.y);
        }

        public void Do_CheckAreTreesInsideGrid()
        {
            // Unlocked areas hide trees
            foreach (GridSubPlane subGrid in overlappingSubGrids)
            {
                if (subGrid.isUnlocked == true)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }

            gameObject.SetActive(true);
        }

        public void Do_CheckSubGrids(IEnumerable<GridSubPlane> subGrids)
        {
        }
    }
}
