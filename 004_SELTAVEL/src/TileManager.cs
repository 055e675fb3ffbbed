using MHUtils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Keeps the path tiles on the grid, one per cell, and saves them as (x, y, variant). Reading a
    /// save or setting the default tiles also builds the road that leads to the grid.
    /// </summary>
    public class TileManager : Singleton<TileManager>
    {
        private const string dataKey = "tilemanager";

        [SerializeField] private Tile_Instance tilePrefab;
        /// <summary>
        /// The tiles of a new game, as (x, y, variant): a short two-wide path in the middle of the
        /// main plot.
        /// </summary>
        [SerializeField] private List<Vector3Int> defaultTiles = new List<Vector3Int>
        {
            new Vector3Int(-1, -2, 1), new Vector3Int(0, -2, 1),
            new Vector3Int(-1, -1, 1), new Vector3Int(0, -1, 1),
            new Vector3Int(-1, 0, 1), new Vector3Int(0, 0, 1),
        };

        private SavableList_Vector3Int savedTiles = new SavableList_Vector3Int("tiles");
        private SavableInt tilesPlaced = new SavableInt("tiles_placed");

        private Dictionary<Vector2Int, Tile_Instance> tiles = new Dictionary<Vector2Int, Tile_Instance>();

        public int Get_TileCount() => tiles.Count;
        public int Get_TilesPlaced() => tilesPlaced.value;

        /// <summary>
        /// A copy of the current tiles as (x, y, variant).
        /// </summary>
        public IEnumerable<Vector3Int> Get_Tiles()
        {
            return tiles.Values.Select(tile => new Vector3Int(tile.gridPosition.x, tile.gridPosition.y, tile.tileVariant)).ToArray();
        }

        public bool Get_TileAtPosition(Vector2Int gridPosition, out Tile_Instance tile)
        {
            return tiles.TryGetValue(gridPosition, out tile);
        }

        /// <summary>
        /// Returns false, with the tile already there, when the cell holds a tile.
        /// </summary>
        public bool Do_AddTile(int variant, Vector2Int gridPosition, out Tile_Instance tile)
        {
            if (tiles.TryGetValue(gridPosition, out tile))
            {
                return false;
            }

            tile = Instantiate(tilePrefab, Singleton<GridManager>.Instance.Get_ZeroPoint());
            tile.gameObject.name = gridPosition.ToString();
            tile.Do_SetPosition(gridPosition);
            tile.Do_SetVariant(variant);
            tile.Do_SetSeason(Singleton<EnvironmentManager>.Instance.season);
            tiles.Add(gridPosition, tile);
            return true;
        }

        /// <summary>
        /// The tile leaves the tracked list at once, so masks made right after no longer hold it.
        /// </summary>
        public void Do_RemoveTile(Tile_Instance tile)
        {
            tiles.Remove(tile.gridPosition);
            tile.Do_SetIgnoreTrackInstances(true);
            Destroy(tile.gameObject);
        }

        /// <summary>
        /// Replaces every tile with the given ones and sets their grass layers.
        /// </summary>
        public void Do_SetTiles(IEnumerable<Vector3Int> newTiles)
        {
            foreach (Tile_Instance tile in tiles.Values.ToArray())
            {
                Do_RemoveTile(tile);
            }

            foreach (Vector3Int newTile in newTiles)
            {
                Do_AddTile(newTile.z, new Vector2Int(newTile.x, newTile.y), out _);
            }

            bool[,] mask = Tile_Instance.Get_TileMask(Singleton<GridManager>.Instance.Grid, out Vector2Int minCorner, out Vector2Int maxCorner);
            foreach (Tile_Instance tile in tiles.Values)
            {
                tile.Do_SetGrassLayer(mask, minCorner, maxCorner);
            }
        }

        /// <summary>
        /// Only default cells inside the grid and free of grid objects get a tile.
        /// </summary>
        public void Do_SetDefaultTiles()
        {
            Grid grid = Singleton<GridManager>.Instance.Grid;
            Do_SetTiles(defaultTiles.Where(t => grid.Get_IsPointWithinGrid(new Vector2Int(t.x, t.y)) &&
                !GridObject.Get_GridObjectAtPosition(new Vector2Int(t.x, t.y), out _)).ToArray());
            do_UpdateRoad();
        }

        public void Do_AddTilesPlaced(int count)
        {
            tilesPlaced.value += count;
        }

        /// <summary>
        /// A save without tile data leaves no tiles.
        /// </summary>
        public void Do_ReadData(SaveFile saveFile)
        {
            if (!ReadWriteUtility.Do_ReadData(dataKey, this, saveFile))
            {
                savedTiles.value = new List<Vector3Int>();
                tilesPlaced.value = 0;
            }

            Do_SetTiles(savedTiles.value);
            do_UpdateRoad();
        }

        public void Do_WriteData(SaveFile saveFile)
        {
            savedTiles.value = Get_Tiles().ToList();
            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
        }

        /// <summary>
        /// The road is built once; its top row follows the tiles at its connectors.
        /// </summary>
        private void do_UpdateRoad()
        {
            Env_Path.Instance.Do_CreateRoad();
            Env_Path.Instance.On_TilesUpdated();
        }
    }
}
