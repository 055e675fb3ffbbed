/*
 * Builds a strip of road tiles two wide and pathLength long, once, as children of this object, and
 * keeps the grass edges at its top end in step with the tiles beyond it. Do_CreateRoad lays out
 * every tile with grass-layer flags that are true on sides facing another strip tile and false on
 * the strip's outer edges, then calls On_TilesUpdated. On_TilesUpdated finds the grid cells under
 * the two connector transforms and sets each top tile's north flag by whether a tile exists there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class Env_Path : MHUtils.Singleton<Env_Path>
    {
        private const int pathLength = 17;
        private const int tileVariant = 1;

        [SerializeField]
        private Tile_Instance tilePrefab;
        [SerializeField]
        private Transform topLeftConnector;
        [SerializeField]
        private Transform topRightConnector;

        private bool hasBuiltRoad;
        private HashSet<Tile_Instance> tiles = new HashSet<Tile_Instance>();

        private Tile_Instance topLeftTile;
        private Tile_Instance topRightTile;

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.matrix = transform.localToWorldMatrix;
            // The box spans x 0 to 2 and z 0 to 17 in local space, which matches two columns of
            // pathLength tiles.
            Gizmos.DrawWireCube(new Vector3(1f, 0.05f, 8.5f), new Vector3(2f, 0.1f, 17f));
        }

        public void Do_CreateRoad()
        {
            // Guards against a second build; the flag is set only after the whole strip exists.
            if (hasBuiltRoad == true)
            {
                return;
            }

            int season = MHUtils.Singleton<TimeManager>.Instance.CurrentDate.month;

            Tile_Instance create_Tile(Vector2Int position, bool north, bool east, bool south, bool west)
            {
                Tile_Instance tile = GameObject.Instantiate(tilePrefab, transform);
                tile.gameObject.name = position.ToString();
                tile.Do_SetPosition(position);
                tile.Do_SetVariant(tileVariant);
                tile.Do_SetGrassLayer(north, east, south, west);
                tile.Do_SetIgnoreTrackInstances(true);
                tile.Do_SetSeason(season);
                tiles.Add(tile);
                return tile;
            }

            // Bottom
            create_Tile(new Vector2Int(0, 0), true, true, false, false);
            create_Tile(new Vector2Int(1, 0), true, false, false, true);

            // Middle
            for (int y = 1; y < pathLength - 1; y++)
            {
                create_Tile(new Vector2Int(0, y), true, true, true, false);
                create_Tile(new Vector2Int(1, y), true, false, true, true);
            }

            // Top
            topLeftTile = create_Tile(new Vector2Int(0, pathLength - 1), false, true, true, false);
            topRightTile = create_Tile(new Vector2Int(1, pathLength - 1), false, false, true, true);

            On_TilesUpdated();

            hasBuiltRoad = true;
        }

        public void On_TilesUpdated()
        {
            // Uses topLeftTile and topRightTile, so this must only run after Do_CreateRoad has
            // created them.
            Vector2Int topLeftPosition = MHUtils.Singleton<GridManager>.Instance.Get_WorldPositionToGridPosition(topLeftConnector.position);
            bool topLeft = MHUtils.Singleton<TileManager>.Instance.Get_TileAtPosition(topLeftPosition, out _);
            topLeftTile.Do_SetGrassLayer(topLeft, true, true, false);

            Vector2Int topRightPosition = MHUtils.Singleton<GridManager>.Instance.Get_WorldPositionToGridPosition(topRightConnector.position);
            bool topRight = MHUtils.Singleton<TileManager>.Instance.Get_TileAtPosition(topRightPosition, out _);
            topRightTile.Do_SetGrassLayer(topRight, false, true, true);
        }
    }
}
