/*
 * Tests characters against the game clock in two ways. Some tests call the singleton managers
 * directly on a clock reset by get_Clock and start days by hand. Others play the whole game
 * through SELTAVEL_GameTests with typed commands such as wait, click and key, using the shared
 * helpers do_NextDay and do_BuyHorse. They cover booked visits, wages, character slots, staff
 * rounds, rider complaints and the doghouse and lawnmower.
 */
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using SELTAVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> Characters by the game clock: booked visits, hired staff at work and their wages, riders on the field. </summary>
    public class SELTAVEL_CharacterTests : EngineTest
    {
        /// <summary> The game clock as a loaded save leaves it: day 0, 6:00, running. </summary>
        static TimeManager get_Clock()
        {
            TimeManager time = Singleton<TimeManager>.Instance;
            // Reading an empty save resets the clock to day 0 at 6:00; the multiplier of 5 speeds
            // game time against loop time.
            time.Do_ReadData(new SaveFile(), false);
            time.Do_SetTimeMultiplier(5);
            return time;
        }

        /// <summary> The next day as the end-of-day screen starts it, with the managers the game manager calls. </summary>
        static void do_StartNextDay(TimeManager time, params IStartOfDay[] managers)
        {
            // The day is advanced and its start time set before the managers are called, so each
            // one gets the new day's number.
            time.Do_SetToNextDay();
            time.Do_SetStartTime();
            foreach (IStartOfDay manager in managers) manager.On_StartOfDay(time.CurrentDay);
        }

        /// <summary> The next day through the end-of-day screen, its warnings (complaints) closed. </summary>
        internal static void do_NextDay()
        {
            // The command waits out the day before the end-of-day screen's continue button is
            // clicked. Warning popups are then closed one at a time for as long as one is active.
            SELTAVEL_GameTests.do_Commands("wait 150", "click endOfDayScreen/continueButton", "wait 3");
            while (GameObject.Find("warningPopup") != null) SELTAVEL_GameTests.do_Commands("click closeWarningButton", "wait 3");
        }

        /// <summary> A horse from the board into the first box of the new game's stable, the camera put over the box. </summary>
        internal static Instance_Stable do_BuyHorse()
        {
            // The unlock makes sure horses can be bought. "#1" picks the first listing's select
            // button, in the order the objects were made.
            Singleton<QuestManager>.Instance.Do_AddUnlock(UnlockType.Horses_Buy);
            SELTAVEL_GameTests.do_Commands("click Instance_Board(Clone)", "wait 1", "click listingPrefab(Clone)/selectButton#1", "wait 1", "click okayButton", "wait 3");
            Instance_Stable stable = Object.FindFirstObjectByType<Instance_Stable>();
            Vector3 box = stable.GetComponentInChildren<HorseArea_Stable>().GetComponent<Collider>().bounds.center;
            // The camera is centred over the box's x and z so that the placer's place button acts
            // on that box.
            Singleton<CameraControls>.Instance.Do_SetCamera(new Vector2(box.x, box.z), 0.5f, 0);
            SELTAVEL_GameTests.do_Commands("wait 1", "click HorsePlacer/placeButton", "wait 2");
            return stable;
        }

        [Fact]
        public void A_booked_visit_arrives_on_its_day_and_time_and_not_before()
        {
            TimeManager time = get_Clock();
            // Any character model in the scene counts as the arrival, since nothing else spawns
            // one in this test.
            bool get_Arrived() => Object.FindObjectsByType<CharacterModel>(FindObjectsSortMode.None).Any();

            ScheduleManager_Mail mail = Singleton<ScheduleManager_Mail>.Instance;
            mail.Do_ScheduleVisit(new Letter(2, "Bank", new LocString("Localization_Events", "[MAIL_TODELIVER]")));
            Assert.True(mail.Get_HasVisitScheduled(2));

            // Day 1 is the day before the booked day 2: nothing may arrive before 13:00.
            do_StartNextDay(time, mail);
            EngineLoop.Do_RunUntil(() => get_Arrived() || time.CurrentTime.Hour >= 13);
            Assert.False(get_Arrived());

            do_StartNextDay(time, mail);
            EngineLoop.Do_RunUntil(() => get_Arrived() || time.CurrentTime.Hour >= 13);
            // On day 2 the visitor comes between 10 and 11 o'clock, and the booking is used up.
            Assert.True(get_Arrived());
            Assert.Equal(2, time.CurrentDay);
            Assert.InRange(time.CurrentTime.Hour, 10, 11);
            Assert.False(mail.Get_HasVisitScheduled(2));
        }

        [Fact]
        public void Hiring_adds_the_wage_to_the_days_costs()
        {
            TimeManager time = get_Clock();
            // Four days on from day 0, so the caregiver is hired on day 4.
            for (int i = 0; i < 4; i++) time.Do_SetToNextDay();
            Singleton<EmployeeManager>.Instance.Do_HireEmployee(new EmployeeData_Available(EmployeeType.Caregiver, time.CurrentDay, 1), 1);

            // Days 5, 6 and 7 are started with only the finance manager, so wages are the only
            // cost; day 7 is the one the statement below covers.
            for (int i = 0; i < 3; i++) do_StartNextDay(time, Singleton<FinanceManager>.Instance);

            // Paid on the first day of the week, pro rata for the 3 days since hiring: 350 / 7 * 3.
            Computer_IncomeStatement.Get_IncomeStatement(new GameDate(7), new GameDate(8), out Dictionary<FinancialHistoryType, int> amountPerType,
                out int _, out int expenses, out int _, out int _);
            Assert.Equal(150, amountPerType[FinancialHistoryType.Exp_Rec_Wage]);
            Assert.Equal(150, expenses);
            Assert.Equal(-150, Singleton<FinanceManager>.Instance.Money);
        }

        [Fact]
        public void Characters_left_in_their_slots_at_the_days_end_free_them_and_with_none_free_one_stops_at_the_entrance()
        {
            TimeManager time = get_Clock();
            CharacterManager characters = Singleton<CharacterManager>.Instance;
            CharacterSpawner spawner = Singleton<CharacterSpawner>.Instance;
            CharacterInstance last = null;
            // 17 salesmen are spawned, and the test relies on there being fewer free slots than
            // that, so the last one has none.
            for (int i = 0; i < 17; i++) (last = characters.Get_Character<CharacterInstance_Human>(CharacterIdentity.Salesman)).Do_Spawn(true);

            EngineLoop.Do_RunSeconds(10);
            // Without a slot, the last one waits on an entrance point.
            Assert.Contains(last.CharacterModel.Get_GridPosition(), spawner.Get_EntrancePoints());

            // The end of the day frees the slots held by those still in them, so the waiting one
            // can then get a slot.
            characters.On_EndOfDay(time.CurrentDay);
            Assert.True(spawner.Do_RequestCharacterSlot(last, out _));
        }

        [Fact]
        public void A_hired_caregiver_comes_in_the_morning_and_walks_her_round_from_the_hay_storage_to_the_stable()
        {
            SELTAVEL_GameTests.do_Play(() =>
            {
                do_NextDay();
                Instance_Stable stable = do_BuyHorse();
                Singleton<EmployeeManager>.Instance.Do_HireEmployee(new EmployeeData_Available(EmployeeType.Caregiver, 1, 1), 1);
                do_NextDay();

                // Waiting first for someone at the hay storage's door and then at the stable's
                // makes the test check her round in that order, up to 6400 frames for each.
                Singleton<BuildingManager>.Instance.Get_Storages(StorageType.Hay).First().Get_EntranceGridPoints(out IEnumerable<Vector2Int> hayDoor);
                stable.Get_EntranceGridPoints(out IEnumerable<Vector2Int> stableDoor);
                bool get_AnyoneAt(IEnumerable<Vector2Int> door) => Object.FindObjectsByType<CharacterModel>(FindObjectsSortMode.None).Any(m => door.Contains(m.Get_GridPosition()));
                Assert.True(EngineLoop.Do_RunUntil(() => get_AnyoneAt(hayDoor), 64 * 100));
                Assert.True(EngineLoop.Do_RunUntil(() => get_AnyoneAt(stableDoor), 64 * 100));
            });
        }

        [Fact]
        public void A_rider_without_a_ride_complains_rides_with_the_trainer_once_there_is_a_field_and_leaves_at_three_strikes()
        {
            SELTAVEL_GameTests.do_Play(() =>
            {
                CustomerManager customers = Singleton<CustomerManager>.Instance;
                IEnumerable<string> get_Texts(string window) => GameObject.Find(window).GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text);
                do_NextDay();
                do_BuyHorse();
                Singleton<BuildingManager>.Instance.Do_AddResources(30, StorageType.Hay);
                Singleton<BuildingManager>.Instance.Do_AddResources(30, StorageType.Straw);
                foreach (EmployeeType job in new[] { EmployeeType.Caregiver, EmployeeType.Trainer })
                    Singleton<EmployeeManager>.Instance.Do_HireEmployee(new EmployeeData_Available(job, 1, 1), 1);
                CustomerData rider = new CustomerData("Tim", Gender.Male, "character_male_0", CustomerType.Rider, new Percentage(1000), 0);
                customers.Do_AcceptNewCustomer(rider, null);
                do_NextDay();
                // A day with no field to ride on gives the rider one strike.
                Assert.Equal(1, rider.Strikes);

                Instance_Field field = (Instance_Field)Singleton<BuildingManager>.Instance.Get_NewBuilding("field", -1, "");
                do_NextDay();
                RideBlock block = Assert.Single(field.Get_RideBlocks());
                // Once a field stands, the next day gets one ride block at 8 o'clock for this
                // rider alone, and his strikes go back to 0.
                Assert.Equal((8, rider), (block.time.Hour, Assert.Single(block.riders)));
                Assert.Equal(0, rider.Strikes);
                // The rider's model sits under riderAnchor; clicking it opens his window, which
                // must show his name.
                SELTAVEL_GameTests.do_Commands("wait 20", "click riderAnchor/CharacterModel_Human(Clone)", "wait 1");
                Assert.Contains("Tim", get_Texts("Window_Customer_Rider(Clone)"));
                SELTAVEL_GameTests.do_Commands("click Window_Customer_Rider(Clone)/closeButton", "wait 1", "click trainer/CharacterModel_Human(Clone)", "wait 1");
                Assert.Contains("1 / 4", get_Texts("Window_Employee(Clone)"));
                SELTAVEL_GameTests.do_Commands("click Window_Employee(Clone)/closeButton", "wait 1");

                // A price above half again what he accepts: two strikes a day, and no ride.
                field.Do_SetCosts(100);
                do_NextDay();
                // Two strikes after one day at the new price.
                Assert.Equal(2, rider.Strikes);
                do_NextDay();
                // Two more strikes bring him past three, so no rider is left.
                Assert.Equal(0, customers.Get_CustomerCount(CustomerType.Rider));
            });
        }

        [Fact]
        public void Once_placed_the_doghouse_keeps_its_dog_and_the_lawnmower_mows_the_weeds_day_after_day()
        {
            SELTAVEL_GameTests.do_Play(() =>
            {
                // Unlike do_NextDay this waits no further and closes no warnings after continuing.
                void do_Days(int count) { for (int i = 0; i < count; i++) SELTAVEL_GameTests.do_Commands("wait 150", "click endOfDayScreen/continueButton"); }
                // The second human model is clicked and the first option taken, then the placer is
                // moved by the held key before placing.
                void do_SayYes(string moveKey) => SELTAVEL_GameTests.do_Commands("click CharacterModel_Human(Clone)#2", "wait 3", "click optionButton0",
                    "wait 1", "click continueButton", "wait 3", moveKey, "click placeButton", "wait 2");

                do_Days(5);
                SELTAVEL_GameTests.do_Commands("wait 30");
                do_SayYes("key A 0.3");
                Assert.Single(Singleton<BuildingManager>.Instance.Get_Buildings<Instance_Doghouse>());
                do_Days(3);
                SELTAVEL_GameTests.do_Commands("wait 40");
                do_SayYes("key D 0.6");
                // "click slider 0" clicks the slider at its left end, the fraction 0 across it.
                SELTAVEL_GameTests.do_Commands("click slider 0", "click acceptButton", "wait 1");
                Assert.Single(Singleton<BuildingManager>.Instance.Get_Buildings<Instance_LawnmowerBase>());

                // The day's new weeds come as the day starts; the mower's searches run on threads, so it gets most of the day.
                do_Days(1);
                SELTAVEL_GameTests.do_Commands("wait 1");
                GrassManager grass = Singleton<GrassManager>.Instance;
                int weeds = grass.GrassCount;
                // Runs up to 5760 frames until at least one weed is gone.
                Assert.True(EngineLoop.Do_RunUntil(() => grass.GrassCount < weeds, 64 * 90));
                Assert.NotNull(Object.FindFirstObjectByType<CharacterModel_Dog>());

                // A weed takes its square: weeds grown later come on other squares, so the mower never stands on one.
                grass.Do_AddGrass(200);
                grass.Do_AddGrass(200);
                // Equal counts mean no two weeds share a square, even after 400 were added in two
                // calls.
                Assert.Equal(grass.GrassCount, grass.Get_GrassPositions().Count());
            });
        }
    }
}
