using System.Reflection;
using MHUtils;
using SELTAVEL;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary> Buildings on the grid: placing through the placer, and the buildings in the save. </summary>
    public class SELTAVEL_BuildingTests : EngineTest
    {
        public SELTAVEL_BuildingTests()
        {
            // A time bar of an earlier test's world stays on this static event (TimeUI never leaves it): not this world's.
            TimeManager.onTimePauseChange.RemoveAllListeners();
            // The prefab of a building type, as the game's Addressables hold it: the building class with the size of its
            // database entry.
            Addressables.Do_RegisterPrefab("storage", () =>
            {
                Instance_Storage storage = new GameObject("storage").AddComponent<Instance_Storage>();
                storage.Movement.Do_SetSize(BuildingDatabase.Get_Entry("storage").size);
                return storage.gameObject;
            });
            // The grid manager as the game scene holds it, with the size of the main plot set before it wakes.
            GameObject gridObject = new GameObject("GridManager");
            gridObject.SetActive(false);
            GridManager gridManager = gridObject.AddComponent<GridManager>();
            do_SetField(gridManager, "gridSize", new Vector2Int(20, 20));
            gridObject.SetActive(true);
            // The camera rig, as the scene holds it: the drag moves the rig's own object, the point the camera looks at.
            do_SetField(Singleton<CameraControls>.Instance, "dragTransform", Singleton<CameraControls>.Instance.transform);
            // The placer's buttons, as the scene holds them: each on its image.
            foreach (MH_Button button in GridObjectPlacer.Instance.GetComponentsInChildren<MH_Button>(true))
                button.gameObject.AddComponent<UnityEngine.UI.Image>();
        }

        static void do_SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary> Moves the camera over the point and lets the placer follow it. </summary>
        static void do_LookAt(Vector3 position)
        {
            Transform target = new GameObject("target").transform;
            target.position = position;
            Singleton<CameraControls>.Instance.Do_LookAtTransform(target, null);
            EngineLoop.Do_RunSeconds(2f);
        }

        [Fact]
        public void Placing_on_an_occupied_square_is_refused()
        {
            Instance_Building standing = BuildingManager.Instance.Get_NewBuilding("storage", -1, "");
            standing.Movement.Do_SetGridPosition(new Vector2Int(0, 0));
            Instance_Building moving = BuildingManager.Instance.Get_NewBuilding("storage", -1, "");
            bool placed = false;
            GridObjectPlacer.Instance.Do_MoveGridObject(moving, null, () => placed = true);
            EngineLoop.Do_RunSeconds(2f);
            GameObject placeButton = GridObjectPlacer.Instance.transform.Find("placeButton").gameObject;

            do_LookAt(standing.Movement.Get_MiddlePoint().position);
            EventSystem.Do_Click(placeButton);
            Assert.False(placed);
            Assert.True(moving.Movement.Get_GridArea().Get_DoesAreaOverlap(standing.Movement.Get_GridArea()));

            do_LookAt(new Vector3(6.5f, 0, 6.5f));
            EventSystem.Do_Click(placeButton);
            Assert.True(placed);
            Assert.False(moving.Movement.Get_GridArea().Get_DoesAreaOverlap(standing.Movement.Get_GridArea()));
        }

        [Fact]
        public void A_placed_building_is_written_to_the_save_and_read_back()
        {
            Instance_Building placed = BuildingManager.Instance.Get_NewBuilding("storage", -1, "");
            placed.Movement.Do_SetGridPosition(new Vector2Int(3, -2));
            placed.Movement.Do_Rotate();
            GridArea area = placed.Movement.Get_GridArea();

            SaveFile saveFile = new SaveFile();
            BuildingManager.Instance.Do_WriteData(saveFile);
            BuildingManager.Instance.Do_ReadData(SaveFile.Do_DeserializeFromBytes(SaveFile.Do_SerializeToBytes(saveFile)));
            EngineLoop.Do_Frame();

            Instance_Building read = Assert.Single(BuildingManager.Instance.Get_Instances());
            Assert.True(placed == null);
            Assert.Equal("storage", read.TypeID);
            Assert.Equal(area.gridPosition, read.Movement.Get_GridArea().gridPosition);
            Assert.Equal(area.gridRotation, read.Movement.Get_GridArea().gridRotation);
            Assert.Equal(area.areaSize, read.Movement.Get_GridArea().areaSize);
        }
    }
}
