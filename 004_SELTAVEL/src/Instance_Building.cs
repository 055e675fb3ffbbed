/*
 * Provides the shared base for placed buildings: saving and loading, entrance points, coloring,
 * and build or upgrade countdowns. Do_ReadData restores the savable fields through
 * ReadWriteUtility and then Movement's data. It then calls on_ReadFinished, which refreshes the
 * grid visuals, touch mesh, build indicator and color. Subclasses override the color getters,
 * Do_SetColor and the day hooks to drive their own renderers and characters. Upgrade state lives
 * in buildTimeLeft and buildTypeID: Do_StartUpgrading sets them, On_EndOfDay counts the time down
 * and Do_FinishUpgrading promotes the target type.
 */
using MHUtils.Noise;
using MHUtils.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public abstract class Instance_Building : GridObject, IStartOfDay, IEndOfDay, IAddressable, IIdentifiable, IDestructable, IReadWriteSaveData
    {
        /// <summary>
        /// Default save key used by the one-argument Do_WriteData and returned by Get_DataKey.
        /// </summary>
        public const string dataKey = "building";
        public const string buildTimeKey = "buildtime";
        public const string buildTypeKey = "buildtype";

        protected SavableID id = new SavableID();
        protected SavableString typeID = new SavableString("type", "");
        /// <summary>
        /// A value of -1 means no build or upgrade is running. On_EndOfDay only lowers positive
        /// values, so the countdown stops at 0. on_ReadFinished shows the build indicator for every
        /// value other than -1, including 0.
        /// </summary>
        protected SavableInt buildTimeLeft = new SavableInt(buildTimeKey, -1);
        protected SavableString buildTypeID = new SavableString(buildTypeKey, "");
        /// <summary>
        /// Starts as transparent black and is overwritten by every Do_SetColor call, so the last
        /// chosen color is what gets saved and reapplied after loading.
        /// </summary>
        protected SavableColor buildingColor = new SavableColor("color", new Color(0, 0, 0, 0));

        /* ---------------------------------- */
        [Header("Building")]
        [SerializeField] private string prefabKey;
        [SerializeField] protected TouchableMesh touchableMesh;
        [SerializeField] protected GameObject isBuildingIndicator;

        /// <summary>
        /// When set, Get_EntranceWorldPoints ignores the entrancePoints array and builds a ring of
        /// points around the grid footprint instead.
        /// </summary>
        [SerializeField] private bool usePerimeterEntrancePoints;
        [SerializeField, NaughtyAttributes.HideIf("usePerimeterEntrancePoints")] private Transform[] entrancePoints;
        [SerializeField] protected ExclemationIcon exclemationIcon;

        /* ---------------------------------- */
        public string TypeID => typeID.value;
        public int BuildTimeLeft => buildTimeLeft.value;
        public ExclemationIcon ExcIcon => exclemationIcon;

        /* ---------------------------------- */

        public virtual bool Do_ReadData(SaveFileData saveData)
        {
            // The savable fields are restored before on_ReadFinished runs, so subclass hooks
            // already see loaded values such as BuildTimeLeft and the stored color.
            ReadWriteUtility.Do_ReadData(this, saveData);
            Movement.Do_ReadData(saveData);

            on_ReadFinished();
            return true;
        }
        public virtual bool Do_WriteData(out SaveFileData saveData)
        {
            ReadWriteUtility.Do_WriteData(dataKey, this, out saveData);
            Movement.Do_SaveData(saveData);

            on_SaveFinished();
            return true;
        }
        /// <summary>
        /// Same as the overload above, but saves under a caller-supplied key instead of dataKey.
        /// </summary>
        public virtual bool Do_WriteData(string dataKey, out SaveFileData saveData)
        {
            ReadWriteUtility.Do_WriteData(dataKey, this, out saveData);
            Movement.Do_SaveData(saveData);

            on_SaveFinished();
            return true;
        }

        public string Get_PrefabKey() => prefabKey;
        public string Get_DataKey() => dataKey;
        public ID Get_ID() => id.IdValue;
      

        public string Get_BuildType() => buildTypeID.value;
        public BuildingDataEntry Get_DataEntry() => BuildingDatabase.Get_Entry(TypeID);

        /// <summary>
        /// Maps each world entrance to its grid cell. The HashSet merges entrances that fall in the
        /// same cell, so two anchors in one cell give one grid point. Returns false when there are
        /// no world points at all.
        /// </summary>
        public virtual bool Get_EntranceGridPoints(out IEnumerable<Vector2Int> entrancePoints)
        {
            if (!Get_EntranceWorldPoints(out var worldPoints))
            {
                entrancePoints = new Vector2Int[0];
                return false;
            }

            HashSet<Vector2Int> gridPoints = new HashSet<Vector2Int>();
            foreach (var worldPoint in worldPoints)
                gridPoints.Add(GridManager.Instance.Get_WorldPositionToGridPosition(worldPoint));
            entrancePoints = gridPoints;
            return gridPoints.Count != 0;
        }
        public virtual bool Get_EntranceWorldPoints(out IEnumerable<Vector3> entrancePoints)
        {
            if (usePerimeterEntrancePoints)
                return get_PerimeterEntrancePoints(out entrancePoints);

            // With no perimeter mode and no anchors assigned, the building reports no entrances
            // and hands back an empty array rather than null.
            if (this.entrancePoints == null || this.entrancePoints.Length == 0)
            {
                entrancePoints = new Vector3[0];
                return false;
            }

            HashSet<Vector3> points = new HashSet<Vector3>();
            foreach (var entrance in this.entrancePoints)
                points.Add(entrance.position);
            entrancePoints = points;
            return points.Count != 0;
        }
        /// <summary>
        /// Adds one point per cell along each side, just outside the footprint; corner cells are
        /// skipped. For an area of 2 by 3, the x loop adds 2 cells at z = -1 and 2 at z = 3, and
        /// the y loop adds 3 at x = -1 and 3 at x = 2, giving 10 points. Returns true even when the
        /// area is empty.
        /// </summary>
        protected virtual bool get_PerimeterEntrancePoints(out IEnumerable<Vector3> entrancePoints)
        {
            HashSet<Vector3> points = new HashSet<Vector3>();
            var gridArea = Movement.Get_GridArea();

            // Moves each point from the cell's corner to its center, matching the 1 by 1 cubes
            // drawn in OnDrawGizmosSelected.
            Vector3 pointOffset = new Vector3(0.5f, 0, 0.5f);
            Vector3 gridSquareOffset = new Vector3();
            for (int x = 0; x < gridArea.areaSize.x; x++)
            {
                gridSquareOffset.x = x;

                gridSquareOffset.z = -1;
                points.Add(transform.position + gridSquareOffset + pointOffset);

                gridSquareOffset.z = gridArea.areaSize.y;
                points.Add(transform.position + gridSquareOffset + pointOffset);
            }

            for (int y = 0; y < gridArea.areaSize.y; y++)
            {
                gridSquareOffset.z = y;

                gridSquareOffset.x = -1;
                points.Add(transform.position + gridSquareOffset + pointOffset);

                gridSquareOffset.x = gridArea.areaSize.x;
                points.Add(transform.position + gridSquareOffset + pointOffset);
            }

            entrancePoints = points;
            return true;
        }

        /// <summary>
        /// Without a GridBuilding this reports black and false; subclasses with their own renderers
        /// override it and return true.
        /// </summary>
        public virtual bool Get_Color(out Color color)
        {
            if (GridBuilding == null)
            {
                color = Color.black;
                return false;
            }

            return GridBuilding.Get_Color(out color);
        }
        public virtual bool Get_DefaultColor(out Color color)
        {
            if (GridBuilding == null)
            {
                color = Color.black;
                return false;
            }

            color = GridBuilding.Get_DefaultColor();
            return true;
        }
        public virtual bool Get_CanBeColored()
        {
            if (GridBuilding == null)
                return false;
            return GridBuilding.Get_CanBeColored();
        }

        /// <summary>
        /// The color is stored first, even when GridBuilding is missing, so it is still saved. If
        /// the stored value counts as null, the GridBuilding default is painted instead of the
        /// passed color.
        /// </summary>
        public virtual void Do_SetColor(Color color)
        {
            buildingColor.colorValue = color;          

            if (GridBuilding == null)
                return;

            if (buildingColor.isNull)
                Get_DefaultColor(out color);
            GridBuilding.Do_SetColor(color);
        }
        public virtual void Do_SelfDestruct()
        {
            Destroy(gameObject);
        }
        /// <summary>
        /// Records the target type and countdown and shows the build indicator; the final countdown
        /// is the build time in the database entry for upgradeTo.
        /// </summary>
        public void Do_StartUpgrading(int upgradeTime, string upgradeTo)
        {
            buildTimeLeft.value = upgradeTime;
            buildTypeID.value = upgradeTo;

            buildTimeLeft.value = BuildingDatabase.Get_Entry(upgradeTo).buildTime;
            isBuildingIndicator.SetActive(true);
        }
        /// <summary>
        /// Makes the pending type the real type and resets the upgrade state to "none" (-1 and an
        /// empty target). It does not check BuildTimeLeft, so the caller decides when the upgrade
        /// is done.
        /// </summary>
        public virtual void Do_FinishUpgrading()
        {
            typeID.value = buildTypeID.value;
            buildTimeLeft.value = -1;
            buildTypeID.value = string.Empty;
        }

        public virtual void On_StartOfDay(int day) 
        {
       
        }
        /// <summary>
        /// Counts a running build down by one per day. For example, 3 reaches 0 after three ends of
        /// day, and -1 is left unchanged.
        /// </summary>
        public virtual void On_EndOfDay(int day)
        {
            if (BuildTimeLeft > 0)
                buildTimeLeft.value--;
                    
        }

     
        /* ---------------------------------- */
        protected virtual void on_ReadFinished()
        {
            // Each part is optional, so prefabs without a GridBuilding, touch mesh or indicator
            // still load.
            if (GridBuilding != null)
                GridBuilding.Do_SetBuilding();

            if (touchableMesh != null)
                touchableMesh.Do_SetTouchableMesh();

            if (isBuildingIndicator != null)
                isBuildingIndicator.SetActive(!(BuildTimeLeft == -1));

            // Reapplies the loaded color through the virtual Do_SetColor, so subclass renderers
            // are painted as well.
            Do_SetColor(buildingColor.colorValue);        
        }
        protected virtual void on_SaveFinished()
        {

        }
       

        /* ---------------------------------- */

        private void OnDrawGizmosSelected()
        {
            // In the editor, draws the entrance points of the selected building as flat green
            // boxes.
            if (!Get_EntranceWorldPoints(out var points))
                return;

            Gizmos.color = Color.green;
            foreach (var point in points)
                Gizmos.DrawWireCube(point, new Vector3(1, 0.1f, 1));
        }
    }
}
