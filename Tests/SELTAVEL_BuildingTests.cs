using MHUtils;
using SELTAVEL;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary> Buildings on the grid: placing through the placer, and the buildings in the save. </summary>
    public class SELTAVEL_BuildingTests : EngineTest
    {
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
