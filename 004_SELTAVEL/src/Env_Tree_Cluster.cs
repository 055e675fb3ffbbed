/*
 * Groups pre-placed tree instances and passes season changes and grid visibility checks on to each
 * of them. The trees array is serialized but hidden from the inspector. Exclusion zones mark
 * rectangles where a tree position counts as invalid.
 */
using MHUtils;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class Env_Tree_Cluster : MonoBehaviour
    {
        private const string undoText = "Generating tree cluster";

        [SerializeField]
        private Env_Tree_Instance[] treePrefabs;
        [SerializeField]
        private Vector2 areaSize = new Vector2(10, 5);
        [SerializeField]
        private float treePersonalSpace = 1.2f;
        [SerializeField]
        private float maximumPositionOffset = 0.2f;
        [SerializeField]
        private Vector3 minimumScale = new Vector3(1, 1, 1);
        [SerializeField]
        private Vector3 maximumScale = new Vector3(1, 1, 1);

        [HideInInspector]
        [SerializeField]
        private Env_Tree_Instance[] trees;

        [SerializeField]
        private Env_Tree_Exclude[] exclusionZones;

        public void Do_SetSeason(int season)
        {
            // Every tree receives the same season index, so each tree needs a seasonal version at
            // that index.
            foreach (Env_Tree_Instance tree in trees)
            {
                tree.Do_SetSeason(season);
            }
        }

        [Button("Generate Trees")]
        public void Do_GenerateTrees()
        {
        }

        public void Do_CheckAreTreesInsideGrid()
        {
            // Each tree decides its own visibility from its overlapping sub-grids.
            foreach (Env_Tree_Instance tree in trees)
            {
                tree.Do_CheckAreTreesInsideGrid();
            }
        }

        public void Do_CheckSubGrids(IEnumerable<GridSubPlane> subGrids)
        {
            foreach (Env_Tree_Instance tree in trees)
            {
                tree.Do_CheckSubGrids(subGrids);
            }
        }

        [Button("Destroy Trees")]
        private void DestroyTrees()
        {
        }

        private bool get_IsValidPosition(Vector2 position)
        {
            // Returns false as soon as one zone contains the position; with no zones, every
            // position is valid.
            foreach (Env_Tree_Exclude exclusionZone in exclusionZones)
            {
                if (exclusionZone.Get_IsInsideArea(position) == true)
                {
                    return false;
                }
            }

            return true;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.matrix = transform.localToWorldMatrix;
            // Draws the rectangle that areaSize describes, centred on this object and following
            // its rotation and scale.
            Gizmos.DrawWireCube(new Vector3(0f, 0.05f, 0f), new Vector3(areaSize.x, 0.1f, areaSize.y));
        }
    }
}
