/*
 * Runs a move-and-place mode for one GridObject at a time. Do_MoveGridObject records the start
 * cell and rotation, then takes tokens that pause time, disable colliders and camera drag
 * momentum, and show the grid. It blocks input while the camera moves to the object and then
 * starts placing. Placing builds a mask of occupied cells, and each frame moves the object to the
 * cell under the camera focus, turning the selection square and place button green or red. Place
 * keeps the new cell and cancel restores the start. Both return the tokens and clear the
 * callbacks.
 */
using MHUtils;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class GridObjectPlacer : SpecialUI<GridObjectPlacer>
    {
        [SerializeField] private MH_Button cancelButton;
        [SerializeField] private MH_Button placeButton;
        [SerializeField] private MH_Button rotateButton;

        /// <summary>
        /// These groups collect one token per collider of the grid objects and characters. They are
        /// reused across sessions and returned as a whole.
        /// </summary>
        ActionTokenGroup disableGridCollidersToken = new ActionTokenGroup();
        ActionTokenGroup disableCharacterCollidersToken = new ActionTokenGroup();
        ActionToken stopTimeToken;
        ActionToken disableCameraDragToken;
        ActionToken showWallStateToken;
        ActionToken disableInputToken;

        GridAreaBlocker gridAreaBlocker;
        GridObject gridObjectToPlace;
        Vector2Int startGridPosition;
        int startRotation;

        System.Action onCancel;
        System.Action onPlace;
        
        GridSquare selectionSquare;
        GridArea selectionArea;

        Coroutine placeRoutine;

        protected override void Awake()
        {
            base.Awake();

            cancelButton.onButtonPressed.AddListener(on_CancelButton);
            placeButton.onButtonPressed.AddListener(on_PlaceButton);
            rotateButton.onButtonPressed.AddListener(on_RotateButton);

            // The UI starts hidden once its button listeners are in place. do_ShowPlacingMode
            // activates it.
            gameObject.SetActive(false);
        }

        public void Do_MoveGridObject(GridObject gridObject, System.Action onCancel, System.Action onPlace)
        {
            gridObjectToPlace = gridObject;
            startGridPosition = gridObjectToPlace.Movement.Get_GridArea().gridPosition;
            startRotation = gridObjectToPlace.Movement.Get_GridArea().gridRotation;
            this.onCancel = onCancel;
            this.onPlace = onPlace;

            do_ShowPlacingMode();
            rotateButton.Do_SetInputEnabled(gridObjectToPlace.Movement.Get_CanRotate(), true);
            Singleton<InputManager>.Instance.disableTokenKeeper.Do_RefreshToken(ref disableInputToken);
            // Zooms to 0.5 only when the current zoom is above 0.5. Otherwise it passes null and
            // keeps the zoom. do_StartPlacing runs when the 1 s camera move ends.
            Singleton<CameraControls>.Instance.Do_LookAtTransform(gridObjectToPlace.Movement.Get_MiddlePoint(), 
                Singleton<CameraControls>.Instance.Get_ZoomPercentage() > 0.5f ? (float?)0.5f : null, 1f, EaseType.QuadOut, CalculateType.SmoothDamp,
                do_StartPlacing);
        }

        public override void Do_CloseUI()
        {
            // Closing the UI counts as a cancel, so the object goes back to where it started.
            on_CancelButton();
        }

        bool get_IsSelectionAreaFree()
        {
            // A free area lies inside the grid, outside every forbidden area, and on no cell of
            // the blocker built in do_StartPlacing.
            if (!Singleton<GridManager>.Instance.Grid.Get_IsAreaWithinGrid(selectionArea)) return false;
            if (Singleton<GridManager>.Instance.Get_IsAreaWithinForbiddenArea(selectionArea)) return false;
            if (gridAreaBlocker.Get_IsAreaBlocked(selectionArea)) return false;
            return true;
        }

        void do_ShowPlacingMode()
        {
            // Stops an earlier placing loop so that two loops never move the object.
            if(placeRoutine != null)
            {
                StopCoroutine(placeRoutine);
            }

            gameObject.SetActive(true);
            GridObject.Do_DisableColliders(ref disableGridCollidersToken);
            CharacterModel.Do_DisableColliders(ref disableCharacterCollidersToken);
            Singleton<TimeManager>.Instance.pauseTokenKeeper.Do_RefreshToken(ref stopTimeToken);
            Singleton<CameraControls>.Instance.disableDragMomentum.Do_RefreshToken(ref disableCameraDragToken);
            Singleton<WallStateButton>.Instance.showButtonTokens.Do_RefreshToken(ref showWallStateToken);
            Singleton<GridManager>.Instance.Do_ShowGrid();
        }

        void do_HidePlacingMode()
        {
            if (placeRoutine != null)
            {
                StopCoroutine(placeRoutine);
            }

            gameObject.SetActive(false);
            ActionTokenGroup.Do_Return(ref disableGridCollidersToken);
            ActionTokenGroup.Do_Return(ref disableCharacterCollidersToken);
            ActionToken.Do_Return(ref stopTimeToken);
            ActionToken.Do_Return(ref disableCameraDragToken);
            ActionToken.Do_Return(ref showWallStateToken);
            Singleton<GridManager>.Instance.Do_HideGrid();
        }

        void do_StartPlacing()
        {
            // Input was blocked only for the camera move.
            ActionToken.Do_Return(ref disableInputToken);
            gridAreaBlocker = new GridAreaBlocker(Singleton<GridManager>.Instance.Grid);

            // Grass and the moved object itself are excluded, so only other objects, tiles and
            // forbidden areas count as blocked.
            GridObject[] gridObjects = Singleton<GrassManager>.Instance.Get_Grass().ToArray();
            FrankUtility.Do_AddToArray(ref gridObjects, gridObjectToPlace);

            GridObject.Get_BlockedMask(false, ref gridAreaBlocker, gridObjects);
            Tile_Instance.Get_BlockedMask(ref gridAreaBlocker);
            Singleton<GridManager>.Instance.Get_ForbiddenAreas(ref gridAreaBlocker);

            // Blocked cells are drawn red once here. After this, only the selection square
            // changes.
            Singleton<GridManager>.Instance.Do_ShowGridSquares(GridSquare.SquareState.Red, gridAreaBlocker.Get_BlockedAreas());
            
            placeRoutine = StartCoroutine(routine_PlaceObject());
        }

        void on_CancelButton()
        {
            do_HidePlacingMode();
            // The null-conditional is needed because Do_CloseUI can reach here with no object
            // being moved.
            gridObjectToPlace?.Movement.Do_SetGridPosition(startGridPosition);
            gridObjectToPlace?.Movement.Do_SetRotation(startRotation);
            onCancel?.Invoke();
            gridObjectToPlace = null;
            onCancel = null;
            onPlace = null;
        }

        void on_PlaceButton()
        {
            // The area is checked again at press time instead of relying on the button state.
            if (!get_IsSelectionAreaFree()) return;

            // Pathfinding is refreshed because the object's cells changed. Grass under the placed
            // object is then removed.
            Singleton<PathFinding>.Instance.Do_UpdateBlockedMask();
            Singleton<GrassManager>.Instance.Do_RemoveGrass(gridObjectToPlace);
            
            do_HidePlacingMode();
            onPlace?.Invoke();
            gridObjectToPlace = null;
            onCancel = null;
            onPlace = null;
        }

        void on_RotateButton()
        {
            gridObjectToPlace.Movement.Do_Rotate();
            selectionArea.areaSize = gridObjectToPlace.Movement.Get_GridArea().areaSize;
            // The reset forces the loop to re-check the area with the rotated size on the next
            // frame.
            selectionArea.gridPosition = new Vector2Int(int.MinValue, int.MinValue);
            selectionSquare.Do_SetSize(selectionArea.areaSize);
        }

        IEnumerator routine_PlaceObject()
        {
            // No real position matches this start cell, so the first frame always places the
            // object and sets the colours.
            selectionArea.gridPosition = new Vector2Int(int.MinValue, int.MinValue);
            selectionArea.areaSize = gridObjectToPlace.Movement.Get_GridArea().areaSize;
            selectionSquare = Singleton<GridManager>.Instance.Do_AddGridSquare();
            selectionSquare.Do_SetSize(selectionArea.areaSize);
            while(true)
            {
                Vector3 localPos = Singleton<GridManager>.Instance.Get_ZeroPoint().InverseTransformPoint(Singleton<CameraControls>.Instance.transform.position);
                // The camera position is moved into the grid's zero-point space and floored to a
                // cell. It is then offset by the area size and the area's local middle point, so
                // the object sits around the focus instead of starting at it.
                Vector2Int gridPosition = new Vector2Int(Mathf.FloorToInt(localPos.x / GridManager.tileSize),
                    Mathf.FloorToInt(localPos.z / GridManager.tileSize)) -
                    selectionArea.areaSize + selectionArea.Get_MiddlePointLocal;

                // Nothing changes while the cell stays the same, so the free check runs only when
                // the cell changes.
                if(selectionArea.gridPosition == gridPosition)
                {
                    yield return null;
                    continue;
                }
                selectionArea.gridPosition = gridPosition;
                gridObjectToPlace.Movement.Do_SetGridPosition(selectionArea.gridPosition);
                selectionSquare.Do_SetPosition(selectionArea.gridPosition);
                bool isFree = get_IsSelectionAreaFree();
                placeButton.Do_SetInputEnabled(isFree, true);
                selectionSquare.Do_SetState(isFree ? GridSquare.SquareState.Green : GridSquare.SquareState.Red);
                yield return null;
            }
        }
    }
}
