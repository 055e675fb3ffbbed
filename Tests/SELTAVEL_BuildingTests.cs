/*
 * Plays the game through text commands that click, tap, type, press keys and wait, then checks
 * building state through GridObject lookups, FinanceManager money and the save data. The first
 * test buys, builds, moves, upgrades and demolishes buildings. The second paints and erases path
 * tiles, runs into a shortage of money and renames the gate. The third writes a placed building to
 * a save and reads it back.
 */
using MHUtils;
using SELTAVEL;
using UnityEngine;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary> Buildings on the grid: bought, placed, moved, upgraded (once at a time) and demolished from the Player, and the buildings in the save. </summary>
    public class SELTAVEL_BuildingTests : EngineTest
    {
        /// <summary>
        /// Gives the building on a grid cell, or null when the cell is empty or holds some other
        /// grid object.
        /// </summary>
        static Instance_Building get_BuildingAt(int x, int y) =>
            GridObject.Get_GridObjectAtPosition(new Vector2Int(x, y), out GridObject found) ? found as Instance_Building : null;

        [Fact]
        public void From_the_shed_a_storage_is_placed_paid_and_built_the_shed_moves_and_upgrades_and_the_storage_is_demolished()
        {
            SELTAVEL_GameTests.do_Play(() =>
            {
                // Unlocks the shed, stage 1 and storage, so the shed offers something to build.
                foreach (UnlockType unlock in new[] { UnlockType.Buildings_Shed, UnlockType.Buildings_Stage1, UnlockType.Buildings_Storage })
                    Singleton<QuestManager>.Instance.Do_AddUnlock(unlock);
                int money = Singleton<FinanceManager>.Instance.Money;
                SELTAVEL_GameTests.do_Commands("click Instance_Shed(Clone)", "wait 1", "key Space");
                Assert.Equal(2, Object.FindObjectsByType<Window_Shed_BuildingListing>(FindObjectsSortMode.None).Length);
                SELTAVEL_GameTests.do_Commands("click listingPrefab(Clone)/button#2", "wait 1",
                    "click buildView/buildButton", "wait 3", "key D 0.1");
                // Do_Command returns false because the place click does not go through at this
                // spot; after the move with S it does.
                Assert.False(Program.Do_Command("click placeButton"));
                SELTAVEL_GameTests.do_Commands("key S 0.4", "wait 1", "click placeButton", "wait 1", "click slider 0", "click acceptButton");
                // Placing the storage costs 1500, and until it is finished the cell at (7, −3)
                // holds a construction site.
                Assert.Equal(money - 1500, Singleton<FinanceManager>.Instance.Money);
                Assert.IsType<Instance_UnderConstruction>(get_BuildingAt(7, -3));
                // Waiting to the end of the day and continuing finishes the construction.
                SELTAVEL_GameTests.do_Commands("wait 150", "click endOfDayScreen/continueButton", "wait 10");
                Assert.IsType<Instance_Storage>(get_BuildingAt(7, -3));

                Instance_Building shed = get_BuildingAt(3, 2);
                SELTAVEL_GameTests.do_Commands("click Instance_Shed(Clone)", "wait 1", "click moveButton", "wait 3", "key A 0.5", "wait 1",
                    "scroll 20", "click WallStateButton/button");
                // After the first click of the wall button all four walls show; a second click
                // hides the north wall.
                Assert.Equal(new[] { true, true, true, true }, new[] { "North", "East", "South", "West" }.Select(side => shed.GridBuilding.transform.Find("wall" + side).gameObject.activeSelf));
                SELTAVEL_GameTests.do_Commands("click WallStateButton/button");
                Assert.False(shed.GridBuilding.transform.Find("wallNorth").gameObject.activeSelf);
                SELTAVEL_GameTests.do_Commands("click placeButton", "wait 1");
                // The shed keeps its identity at its new cell, and its old cell is left empty.
                Assert.Same(shed, get_BuildingAt(-6, -6));
                Assert.Null(get_BuildingAt(3, 2));

                money = Singleton<FinanceManager>.Instance.Money;
                SELTAVEL_GameTests.do_Commands("click Instance_Shed(Clone)", "wait 1", "click buildView/buildButton", "wait 2", "click Instance_Shed(Clone)",
                    "wait 1", "click slider 0", "click acceptButton");
                Assert.Equal(money - 4000, Singleton<FinanceManager>.Instance.Money);
                // The upgrade costs 4000, keeps the shed's type ID and reports stage 1 with 2 of
                // build time left.
                Assert.Equal(("shed", "shed_stage1", 2), (shed.TypeID, shed.Get_BuildType(), shed.BuildTimeLeft));
                SELTAVEL_GameTests.do_Commands("click Instance_Shed(Clone)", "wait 1", "click buildView/buildButton", "wait 2", "click Instance_Shed(Clone)",
                    "wait 1", "click okayButton", "wait 1", "click cancelButton", "wait 1");
                // A second upgrade attempt that is cancelled charges nothing.
                Assert.Equal(money - 4000, Singleton<FinanceManager>.Instance.Money);

                // Demolishing clears the storage's cell.
                SELTAVEL_GameTests.do_Commands("tap 7 -3", "wait 1", "click yesButton", "wait 1", "click destroyButton", "wait 1", "click okayButton", "wait 1");
                Assert.Null(get_BuildingAt(7, -3));
            });
        }

        [Fact]
        public void Path_tiles_are_painted_and_erased_for_their_price_unless_the_money_falls_short_and_the_gate_is_renamed_but_not_blank()
        {
            SELTAVEL_GameTests.do_Play(() =>
            {
                // The day's weeds grow on squares drawn at random; one on a square painted here would refuse its tile.
                Singleton<GrassManager>.Instance.Do_RemoveAllGrass();
                FinanceManager finance = Singleton<FinanceManager>.Instance;
                int money = finance.Money;
                SELTAVEL_GameTests.do_Commands("click Instance_Shed(Clone)", "wait 1", "click tileButton", "wait 1", "tap 1 -2", "tap 2 -2",
                    "click GridTilePlacer/buildButton", "click Instance_Shed(Clone)", "wait 1", "click tileButton", "wait 1",
                    "click eraserButton/button", "tap 2 -2", "click GridTilePlacer/buildButton");
                // Two path tiles at 10 each plus 5 for erasing one makes 25.
                Assert.Equal(money - 2 * 10 - 5, finance.Money);
                Assert.True(Singleton<TileManager>.Instance.Get_TileAtPosition(new Vector2Int(1, -2), out _));
                Assert.False(Singleton<TileManager>.Instance.Get_TileAtPosition(new Vector2Int(2, -2), out _));

                // Drains all money but 5 with a CHEAT entry, below the 10 a tile costs.
                finance.Do_SubtractMoney(finance.Money - 5, FinancialHistoryType.CHEAT);
                SELTAVEL_GameTests.do_Commands("click Instance_Shed(Clone)", "wait 1", "click tileButton", "wait 1", "click pathButton/button",
                    "tap 3 -2", "click GridTilePlacer/buildButton", "wait 1");
                // The shortage shows a message, and the money is unchanged.
                Assert.Equal("Je hebt niet genoeg geld.", GameObject.Find("messageText").GetComponent<TMPro.TMP_Text>().text);
                Assert.Equal(5, finance.Money);

                SELTAVEL_GameTests.do_Commands("click okayButton", "click GridTilePlacer/cancelButton", "click gate", "wait 1", "type nameField");
                // An empty name is refused: the save click does not go through.
                Assert.False(Program.Do_Command("click saveButton"));
                SELTAVEL_GameTests.do_Commands("type nameField Hoefslag", "click saveButton", "wait 1");
                Assert.Equal("Hoefslag", Singleton<GameManagerBase>.Instance.Get_CompanyName());
                // The new name reaches the company name and the gate's label.
                Assert.Equal("Hoefslag", GameObject.Find("gate").GetComponentInChildren<TMPro.TMP_Text>().text);
            });
        }

        [Fact]
        public void A_placed_building_is_written_to_the_save_and_read_back()
        {
            Instance_Building placed = BuildingManager.Instance.Get_NewBuilding("storage", -1, "");
            placed.Movement.Do_SetGridPosition(new Vector2Int(3, -2));
            placed.Movement.Do_Rotate();
            // Keeps the area after the move and rotation, to compare it with the building read
            // back.
            GridArea area = placed.Movement.Get_GridArea();

            SaveFile saveFile = new SaveFile();
            BuildingManager.Instance.Do_WriteData(saveFile);
            // Writing and then reading through the byte serialiser replaces every current building
            // with the saved ones.
            BuildingManager.Instance.Do_ReadData(SaveFile.Do_DeserializeFromBytes(SaveFile.Do_SerializeToBytes(saveFile)));
            EngineLoop.Do_Frame();

            Instance_Building read = Assert.Single(BuildingManager.Instance.Get_Instances());
            // The original instance is destroyed by the read, so it compares equal to null.
            Assert.True(placed == null);
            Assert.Equal("storage", read.TypeID);
            Assert.Equal(area.gridPosition, read.Movement.Get_GridArea().gridPosition);
            Assert.Equal(area.gridRotation, read.Movement.Get_GridArea().gridRotation);
            Assert.Equal(area.areaSize, read.Movement.Get_GridArea().areaSize);
        }
    }
}
