/*
 * Keeps a grid area and holds the transform and its centred anchor in step with it. Position
 * changes snap the root to whole tiles. Rotation and size changes re-centre the anchor, and
 * rotation changes also tell the GridBuilding, when one is set. Position and rotation round-trip
 * through three savable ints: they are copied from the area just before writing and applied back
 * through the setters after reading.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class GridObjectMovement : MonoBehaviour
    {
        [SerializeField] private GridObjectAnchor gridObjectAnchor;
        [SerializeField] private GridBuilding gridBuilding;
        [SerializeField] private GridArea gridArea;
        [SerializeField] private bool canRotate = true;
        [SerializeField] private bool canMove = true;
        [SerializeField] private bool blockMovement = true;

        /// <summary>
        /// Saved under the keys "x", "y" and "r". They matter only during a save or a read.
        /// </summary>
        SavableInt xPosition = new SavableInt("x");
        SavableInt yPosition = new SavableInt("y");
        SavableInt rotation = new SavableInt("r");


        public bool Get_CanRotate()
        {
            return canRotate;
        }

        public bool Get_CanMove()
        {
            return canMove;
        }

        public bool Get_BlockMovement()
        {
            return blockMovement;
        }

        public Transform Get_MiddlePoint()
        {
            return gridObjectAnchor.transform;
        }

        public GridArea Get_GridArea()
        {
            // Callers get a GridArea built from the stored one, not the field itself.
            return new GridArea(gridArea);
        }

        public bool Do_ReadData(SaveFileData saveData)
        {
            ReadWriteUtility.Do_ReadData(this, saveData);
            // The setters are used instead of writing gridArea directly so that the transform,
            // anchor and building follow the loaded values.
            Do_SetGridPosition(new Vector2Int(xPosition.value, yPosition.value));
            Do_SetRotation(rotation.value);
            return true;
        }

        public bool Do_SaveData(SaveFileData saveData)
        {
            xPosition.value = gridArea.gridPosition.x;
            yPosition.value = gridArea.gridPosition.y;
            rotation.value = gridArea.gridRotation;
            ReadWriteUtility.Do_WriteData(this, saveData);
            return true;
        }

        public void Do_SetGridPosition(Vector2Int gridPosition)
        {
            gridArea.gridPosition = gridPosition;
            do_SnapTransformPosition();
        }

        /// <summary>
        /// Sets an absolute rotation, unlike Do_Rotate, which steps it. The anchor is re-centred
        /// because its offset and yaw come from the area.
        /// </summary>
        public virtual void Do_SetRotation(int gridRotation)
        {
            gridArea.Do_SetRotation(gridRotation);
            gridObjectAnchor.Do_SetAnchor(gridArea);
            gridBuilding?.On_Rotate(gridRotation);
        }
        
        public void Do_SetSize(Vector2Int size)
        {
            gridArea.areaSize = size;
            // Resnaps first, then re-centres the anchor, whose offset is half the area size in
            // tiles.
            do_SnapTransformPosition();
            gridObjectAnchor.Do_SetAnchor(gridArea);
        }

        public virtual void Do_Rotate()
        {
            gridArea.Do_RotateArea();
            gridObjectAnchor.Do_SetAnchor(gridArea);
            gridBuilding?.On_Rotate(gridArea.gridRotation);
        }

        /// <summary>
        /// Runs on a hold. It needs a GridObject on this same GameObject and opens the placer with
        /// no cancel or place callbacks.
        /// </summary>
        public void Do_MoveGridObject()
        {
            if (!canMove) return;

            var gridObject = GetComponent<GridObject>();
            if(gridObject == null)
            {
                Debug.LogError(gridObject);
                return;
            }

            Singleton<GridObjectPlacer>.Instance.Do_MoveGridObject(gridObject, null, null);
        }

        [NaughtyAttributes.Button("Snap to grid", NaughtyAttributes.EButtonEnableMode.Editor)]
        protected void editor_SnapToGrid()
        {
            // Rounds the local position to the nearest tile, so x at 2.6 tiles becomes 3, then
            // snaps the transform to that tile.
            do_CalculateGridPosition();
            do_SnapTransformPosition();
            gridObjectAnchor.Do_SetAnchor(gridArea);
        }

        [NaughtyAttributes.Button("Rotate", NaughtyAttributes.EButtonEnableMode.Editor)]
        protected void editor_Rotate()
        {
            Do_Rotate();
        }

        void do_SnapTransformPosition()
        {
            // Grid x maps to local x and grid y maps to local z, each multiplied by tileSize. The
            // height is kept.
            transform.localPosition = new Vector3(gridArea.gridPosition.x * GridManager.tileSize, transform.localPosition.y, gridArea.gridPosition.y * GridManager.tileSize);
        }

        void do_CalculateGridRotation()
        {
            float rotationY = gridObjectAnchor.transform.localEulerAngles.y;

            if (rotationY < 0) rotationY += 360f;

            gridArea.Do_SetRotationValueWithoutRotating(Mathf.RoundToInt(rotationY / 90f));
        }

        void do_CalculateGridPosition()
        {
            gridArea.gridPosition =
                new Vector2Int(Mathf.RoundToInt(transform.localPosition.x / GridManager.tileSize), Mathf.RoundToInt(transform.localPosition.z / GridManager.tileSize));
        }
    }
}
