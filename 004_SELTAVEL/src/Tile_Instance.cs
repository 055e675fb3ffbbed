using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// One path tile on the grid. Every tracked tile counts in the static masks; the road's own
    /// tiles are kept out of the tracking. The grass layer of a side shows when a path tile lies
    /// next to it on that side.
    /// </summary>
    public class Tile_Instance : TrackInstances<Tile_Instance>
    {
        private static readonly Vector2Int[] neighbourOffsets = { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };

        [SerializeField] private GameObject[] variants;
        /// <summary>
        /// North, east, south and west, in that order.
        /// </summary>
        [SerializeField] private GameObject[] grassLayers;
        [SerializeField] private Renderer grassRenderer;
        [SerializeField] private Color[] grassColors;

        public Vector2Int gridPosition { get; private set; }
        public int tileVariant { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            EnvironmentManager.onSeasonSet.AddListener(Do_SetSeason);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EnvironmentManager.onSeasonSet.RemoveListener(Do_SetSeason);
        }

        /// <summary>
        /// Places the tile on its cell, one unit per cell in its parent's space.
        /// </summary>
        public void Do_SetPosition(Vector2Int gridPosition)
        {
            this.gridPosition = gridPosition;
            transform.localPosition = new Vector3(gridPosition.x * GridManager.tileSize, 0f, gridPosition.y * GridManager.tileSize);
        }

        /// <summary>
        /// Variant 0 is the eraser brush, so variant 1 shows the first variant object.
        /// </summary>
        public void Do_SetVariant(int variant)
        {
            tileVariant = variant;
            for (int i = 0; i < variants.Length; i++)
            {
                variants[i].SetActive(i + 1 == variant);
            }
        }

        public void Do_SetGrassLayer(bool north, bool east, bool south, bool west)
        {
            bool[] sides = { north, east, south, west };
            for (int i = 0; i < grassLayers.Length && i < sides.Length; i++)
            {
                grassLayers[i].SetActive(sides[i]);
            }
        }

        /// <summary>
        /// Reads the four neighbours from a mask made by Get_TileMask.
        /// </summary>
        public void Do_SetGrassLayer(bool[,] mask, Vector2Int minCorner, Vector2Int maxCorner)
        {
            Do_SetGrassLayer(
                get_MaskValue(mask, minCorner, gridPosition + neighbourOffsets[0]),
                get_MaskValue(mask, minCorner, gridPosition + neighbourOffsets[1]),
                get_MaskValue(mask, minCorner, gridPosition + neighbourOffsets[2]),
                get_MaskValue(mask, minCorner, gridPosition + neighbourOffsets[3]));
        }

        public void Do_SetSeason(int season)
        {
            if (grassRenderer == null || grassColors.Length == 0)
            {
                return;
            }

            grassRenderer.material.color = grassColors[Mathf.Clamp(season, 0, grassColors.Length - 1)];
        }

        /* ---------------------------------- */
        // STATIC
        /* ---------------------------------- */

        public static bool[,] Get_TileMask(Grid grid) => Get_TileMask(grid, out _, out _);

        /// <summary>
        /// A mask over the grid's bounds, indexed from minCorner: true where a tile lies.
        /// </summary>
        public static bool[,] Get_TileMask(Grid grid, out Vector2Int minCorner, out Vector2Int maxCorner)
        {
            grid.Get_GridInfo(out minCorner, out maxCorner);
            Vector2Int size = maxCorner - minCorner;
            bool[,] mask = new bool[size.x, size.y];

            foreach (Tile_Instance tile in _instanceList)
            {
                Vector2Int point = tile.gridPosition - minCorner;
                if (point.x >= 0 && point.x < size.x && point.y >= 0 && point.y < size.y)
                {
                    mask[point.x, point.y] = true;
                }
            }

            return mask;
        }

        /// <summary>
        /// Blocks every tile's cell; a null blocker is made for the current grid. Always true.
        /// </summary>
        public static bool Get_BlockedMask(ref GridAreaBlocker blocker)
        {
            if (blocker == null)
            {
                blocker = new GridAreaBlocker(Singleton<GridManager>.Instance.Grid);
            }

            foreach (Tile_Instance tile in _instanceList)
            {
                blocker.Do_BlockPoints(tile.gridPosition);
            }

            return true;
        }

        /// <summary>
        /// Sets the grass layers of the tiles around gridPosition from the mask.
        /// </summary>
        public static void Do_FixNeighbours(Vector2Int gridPosition, bool[,] mask, Vector2Int minCorner, Vector2Int maxCorner)
        {
            foreach (Tile_Instance tile in _instanceList)
            {
                foreach (Vector2Int offset in neighbourOffsets)
                {
                    if (tile.gridPosition == gridPosition + offset)
                    {
                        tile.Do_SetGrassLayer(mask, minCorner, maxCorner);
                    }
                }
            }
        }

        private static bool get_MaskValue(bool[,] mask, Vector2Int minCorner, Vector2Int gridPoint)
        {
            Vector2Int point = gridPoint - minCorner;
            return point.x >= 0 && point.x < mask.GetLength(0) && point.y >= 0 && point.y < mask.GetLength(1) && mask[point.x, point.y];
        }
    }
}
