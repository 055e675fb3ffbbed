/*
 * Runs a tile-editing session on the grid. Do_StartPlacing snapshots the current tiles, pauses
 * time, turns off grid-object and character colliders and shows the UI. Each completed tap is
 * turned into a grid cell and the selected brush is applied there, which keeps currentTiles in
 * step with TileManager and refreshes the cost text. Building charges for the difference between
 * the snapshot and currentTiles and keeps the edits, while cancelling restores the snapshot. Both
 * paths end in do_StopPlacing, which returns the tokens taken at start and remembers the brush.
 */
using MHUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class GridTilePlacer : SpecialUI<GridTilePlacer>, ITouchable
    {
        // -KeyPoint- Keys
        private const string lastSelectedBrushKey = "GridTilePlacer_LastBrush";

        // -KeyPoint- Components
        [SerializeField]
        private GridTileButton[] tileButtons;
        [SerializeField]
        private MH_Button buildButton;
        [SerializeField]
        private MH_Button cancelButton;
        [SerializeField]
        private TextMeshProUGUI costText;
        [SerializeField]
        private TouchableEvents touchableEvents;

        // -KeyPoint- Variables
        private IEnumerable<Vector3Int> startTiles;
        /// <summary>
        /// Working copy that is updated on every add and remove, so the cost can be worked out by
        /// comparing it with the snapshot.
        /// </summary>
        private List<Vector3Int> currentTiles;

        /// <summary>
        /// Index into tileButtons, where 0 deletes; a negative or out-of-range value makes taps do
        /// nothing.
        /// </summary>
        private int selectedBrush;

        /// <summary>
        /// Set when a touch starts and read when the press completes, so Input_OnStartTouch has to
        /// run before Input_OnPressed.
        /// </summary>
        private Vector3 touchWorldPosition;

        // -KeyPoint- Token Groups
        private ActionTokenGroup disableGridCollidersToken = new ActionTokenGroup();
        private ActionTokenGroup disableCharacterCollidersToken = new ActionTokenGroup();

        // -KeyPoint- Action Tokens
        private ActionToken stopTimeToken = null;
        private ActionToken disableCameraDragMomentumToken = null;



        // -KeyPoint- Implementation: MonoBehaviour
        protected override void Awake()
        {
            base.Awake();

            // Brush buttons
            for (int i = 0; i < tileButtons.Length; i++)
            {
                // Copy of the loop variable: a for-loop's i is one shared variable, so without the
                // copy every lambda would call do_SelectBrush with tileButtons.Length.
                int ii = i;
                tileButtons[i].Do_SetButton(() =>
                {
                    do_SelectBrush(ii);
                });
            }

            // Build button
            buildButton.onButtonPressed.AddListener(on_BuildButton);

            // Cancel button
            cancelButton.onButtonPressed.AddListener(Do_CloseUI);

            // Other
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity does not call Start on an inactive object, so because Awake hides the placer, the
        /// listener is registered the first time placing opens.
        /// </summary>
        private void Start()
        {
            // Add input listener
            touchableEvents.Do_AddListeningForInterface(this);
        }



        // -KeyPoint- Methods
        [NaughtyAttributes.Button(enabledMode: NaughtyAttributes.EButtonEnableMode.Always)]
        public void Do_StartPlacing()
        {
            // Store start tiles
            startTiles = TileManager.Instance.Get_Tiles();
            // Copied into a list so that brush edits change only the working copy and leave the
            // snapshot alone.
            currentTiles = new List<Vector3Int>(startTiles);

            // Update text
            costText.text = MoneyUI.Do_FormatMoney(0);

            // Update selected brush
            selectedBrush = int.MinValue;
            do_SelectBrush(PlayerPrefs.GetInt(lastSelectedBrushKey, 1));

            // Disable colliders
            GridObject.Do_DisableColliders(ref disableGridCollidersToken);
            CharacterModel.Do_DisableColliders(ref disableCharacterCollidersToken);

            // Stop time
            TimeManager.Instance.pauseTokenKeeper.Do_RefreshToken(ref stopTimeToken);

            // Disable camera drag momentum
            CameraControls.Instance.disableDragMomentum.Do_RefreshToken(ref disableCameraDragMomentumToken);

            // Show grid markers
            GridManager.Instance.Do_ShowGrid();

            // Show UI
            gameObject.SetActive(true);
            touchableEvents.gameObject.SetActive(true);
        }

        public override void Do_CloseUI()
        {
            // Only runs while open, so the snapshot is restored and the tokens are returned just
            // once.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Restore start tiles
            TileManager.Instance.Do_SetTiles(startTiles);
            Env_Path.Instance.On_TilesUpdated();

            // Stop placing
            do_StopPlacing();
        }

        /// <summary>
        /// Overload for callers that need only the total.
        /// </summary>
        private int get_CalculateBuildCost() => get_CalculateBuildCost(out int tilesDestroyed, out int tilesCreated);
        /// <summary>
        /// Prices the session as a set difference. Each snapshot entry missing from currentTiles
        /// counts as destroyed, and each current entry missing from the snapshot counts as created.
        /// Tiles that exist in both lists cost nothing, so placing a tile and deleting it again
        /// leaves the cost at 0.
        /// </summary>
        private int get_CalculateBuildCost(out int tilesDestroyed, out int tilesCreated)
        {
            // Calculate cost
            int cost = 0;

            // Destroyed tiles
            tilesDestroyed = 0;
            foreach (Vector3Int startTile in startTiles)
            {
                if (!currentTiles.Contains(startTile))
                {
                    tilesDestroyed++;
                    // Each removal is charged at the delete brush's price, whatever variant was
                    // removed.
                    cost += tileButtons[0].CostPerTile;
                }
            }

            // Created tiles
            tilesCreated = 0;
            foreach (Vector3Int currentTile in currentTiles)
            {
                if (!startTiles.Contains(currentTile))
                {
                    tilesCreated++;
                    // Because z holds the variant, repainting a cell from variant 1 to 2 counts as
                    // one destroyed tile and one created tile. That charges
                    // tileButtons[0].CostPerTile plus tileButtons[2].CostPerTile.
                    cost += tileButtons[currentTile.z].CostPerTile;
                }
            }

            // Return
            return cost;
        }

        private void do_StopPlacing()
        {
            // Store recently used key
            PlayerPrefs.SetInt(lastSelectedBrushKey, selectedBrush);
            
            // Return tokens
            disableGridCollidersToken.Do_Return();
            disableCharacterCollidersToken.Do_Return();
            ActionToken.Do_Return(ref stopTimeToken);
            ActionToken.Do_Return(ref disableCameraDragMomentumToken);

            // Hide grid markers
            GridManager.Instance.Do_HideGrid();


            // Close UI
            gameObject.SetActive(false);
            touchableEvents.gameObject.SetActive(false);
        }

        private void do_SelectBrush(int index)
        {
            // Store selected brush
            selectedBrush = (selectedBrush == index ? 0 : index);

            // Update buttons
            for (int i = 0; i < tileButtons.Length; i++)
            {
                // Highlights the selected button and clears all the others.
                tileButtons[i].Do_SetSelected(i == selectedBrush);
            }
        }

        private void do_UseBrush(Vector2Int gridPosition)
        {
            // Invalid brush
            if (selectedBrush < 0 || selectedBrush >= tileButtons.Length)
            {
                return;
            }

            // Delete
            if (selectedBrush == 0)
            {
                // Remove tile
                do_RemoveTile(gridPosition);

                // Update messiness
                Env_Path.Instance.On_TilesUpdated();

                // Update text
                costText.text = MoneyUI.Do_FormatMoney(get_CalculateBuildCost());
            }

            // Place
            else
            {
                // Possibly delete tile first
                if (TileManager.Instance.Get_TileAtPosition(gridPosition, out Tile_Instance previousTile))
                {
                    // Failed
                    if (!do_RemoveTile(gridPosition))
                    {
                        return;
                    }
                }

                // Place tile
                do_PlaceTile(gridPosition);

                // Update messiness
                Env_Path.Instance.On_TilesUpdated();

                // Update text
                costText.text = MoneyUI.Do_FormatMoney(get_CalculateBuildCost());
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the cell is outside the grid, already has a tile,
        /// or holds a grid object.
        /// </summary>
        private bool do_PlaceTile(Vector2Int gridPosition)
        {
            // It's outside the grid
            Grid grid = GridManager.Instance.Grid;
            if(!grid.Get_IsPointWithinGrid(gridPosition))
            {
                return false;
            }

            // There's already a tile here
            if(TileManager.Instance.Get_TileAtPosition(gridPosition, out Tile_Instance _))
            {
                return false;
            }

            // There is an object there
            if(GridObject.Get_GridObjectAtPosition(gridPosition, out GridObject _))
            {
                return false;
            }

            // Add the tile
            TileManager.Instance.Do_AddTile(selectedBrush, gridPosition, out Tile_Instance tile);
            // This entry has to match what do_RemoveTile removes later: the same x and y, with the
            // variant in z.
            currentTiles.Add(new Vector3Int(gridPosition.x, gridPosition.y, selectedBrush));

            // Fix grass mask on this tile
            bool[,] mask = Tile_Instance.Get_TileMask(GridManager.Instance.Grid, out Vector2Int minCorner, out Vector2Int maxCorner);
            tile.Do_SetGrassLayer(mask, minCorner, maxCorner);

            // Fix other tiles' grass
            Tile_Instance.Do_FixNeighbours(gridPosition, mask, minCorner, maxCorner);

            // It worked
            return true;
        }

        private bool do_RemoveTile(Vector2Int gridPosition)
        {
            // No tile here
            if(!TileManager.Instance.Get_TileAtPosition(gridPosition, out Tile_Instance tile))
            {
                return false;
            }

            // Remove the tile
            TileManager.Instance.Do_RemoveTile(tile);
            // Removes by x, y and the tile's own variant, which matches entries added by
            // do_PlaceTile or taken from the snapshot.
            currentTiles.Remove(new Vector3Int(gridPosition.x, gridPosition.y, tile.tileVariant));

            // Fix other tiles' grass
            bool[,] mask = Tile_Instance.Get_TileMask(GridManager.Instance.Grid, out Vector2Int minCorner, out Vector2Int maxCorner);
            Tile_Instance.Do_FixNeighbours(gridPosition, mask, minCorner, maxCorner);

            // It worked
            return true;
        }


        public void on_BuildButton()
        {
            // Calculate cost
            int cost = get_CalculateBuildCost(out int tilesDestroyed, out int tilesCreated);

            // Try to subtract money
            if (!FinanceManager.Instance.Do_SubtractMoney(cost, FinancialHistoryType.Exp_Construction))
            {
                // Failed
                Window_Popup.Show(new LocString("Localization", "[NOMONEY]"));
                return;
            }

            // Successfully completed
            do_StopPlacing();

            // Log
            Analytics.Do_LogTilesChanged(tilesDestroyed, tilesCreated, cost);

            // Recalculate paths
            PathFinding.Instance.Do_UpdatePathMask();

            // Add daily statistic
            TileManager.Instance.Do_AddTilesPlaced(tilesCreated);
        }



        // -KeyPoint- Implementation: ITouchable
        public void Input_OnStartTouch(Vector3 worldPosition)
        {
            touchWorldPosition = worldPosition;
        }

        public void Input_OnHolding()
        {
            // Do nothing
        }

        public void Input_OnEndTouch()
        {
            // Do nothing
        }

        public void Input_OnPressed()
        {
            // Convert world position to local grid position
            Vector3 localPosition = GridManager.Instance.Get_ZeroPoint().InverseTransformPoint(touchWorldPosition);

            // Find grid position
            Vector2Int gridPosition = new Vector2Int(Mathf.FloorToInt(localPosition.x / GridManager.tileSize), Mathf.FloorToInt(localPosition.z / GridManager.tileSize));

            // Use brush
            do_UseBrush(gridPosition);
        }
    }
}
