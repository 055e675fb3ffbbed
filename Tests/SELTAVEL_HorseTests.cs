/*
 * Checks horses from purchase to sale, partly by UI commands in a full game and partly by calling
 * the managers directly in the test scene. do_BuyAndPlaceHorse builds the direct-call setup: a new
 * stable, the camera on its first box, the new-game finances, a day end that fills the offers, and
 * a bought horse placed through the placer's button. The care tests then move game time or call
 * day ends and read each care timer's phase through get_Phase. The last test writes the manager's
 * data, reads it back from bytes and compares every kept field.
 */
using System.Linq;
using System.Reflection;
using MHUtils;
using SELTAVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> Horses: one bought and placed in a stable box, cared for, put in the paddock and sold, its care run by game time, its data saved and read back. </summary>
    public class SELTAVEL_HorseTests : EngineTest
    {
        /// <summary>
        /// A stable as its prefab holds it, the camera on its first box; then the player buys a horse from the board and
        /// places it in the box.
        /// </summary>
        static HorseData_Stabled do_BuyAndPlaceHorse()
        {
            // The stable, camera, finance and offer steps below must all happen before
            // Do_BuyHorse, because placing needs a box under the camera and the money to pay.
            HorseManager manager = Singleton<HorseManager>.Instance;

            Instance_Building stable = Singleton<BuildingManager>.Instance.Get_NewBuilding("stable_small", -1, "");
            // The camera is centred on the first box's collider, so the placer finds that box to
            // place into.
            Vector3 box = stable.GetComponentInChildren<HorseArea_Stable>().GetComponent<Collider>().bounds.center;
            Singleton<CameraControls>.Instance.Do_SetCamera(new Vector2(box.x, box.z), 0.5f, 0);

            HorsePlacer placer = Singleton<HorsePlacer>.Instance;
            // The new-game save asset gives FinanceManager its starting money, which the purchase
            // is paid from.
            EditorSaveFile newGame = (EditorSaveFile)SerializedFields.Do_LoadAsset(typeof(EditorSaveFile), nameof(EditorSaveFile));
            Singleton<FinanceManager>.Instance.Do_ReadData(newGame.Get());
            // A day end is what fills the offers list, and First() needs at least one offer.
            manager.On_EndOfDay(0);
            HorseData_Available offered = manager.Get_AvailableHorseData().First();
            Instance_Horse placed = null;
            // The callback runs once the horse is placed, so placed stays null until the button
            // press below.
            manager.Do_BuyHorse(offered, horse => placed = horse);
            // The button is a private field of HorsePlacer, so it is read by reflection.
            MH_Button placeButton = (MH_Button)typeof(HorsePlacer).GetField("placeButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(placer);
            // The press only counts once the button accepts input, so the test waits for that
            // within a bounded number of steps.
            Assert.True(EngineLoop.Do_RunUntil(() => placeButton.Get_IsInputEnabled(), 1000));
            placeButton.onButtonPressed.Invoke();
            Assert.NotNull(placed);
            return placed.Get_HorseData();
        }

        static void do_CameraOver(Collider area)
        {
            Vector3 middle = area.bounds.center;
            Singleton<CameraControls>.Instance.Do_SetCamera(new Vector2(middle.x, middle.z), 0.5f, 0);
            SELTAVEL_GameTests.do_Commands("wait 1");
        }

        [Fact]
        public void From_the_board_a_horse_is_bought_into_a_box_cared_for_the_next_day_put_in_the_paddock_and_sold()
        {
            SELTAVEL_GameTests.do_Play(() =>
            {
                // Horse buying is unlocked by hand, so the board offers horses on day 1.
                Singleton<QuestManager>.Instance.Do_AddUnlock(UnlockType.Horses_Buy);
                FinanceManager finance = Singleton<FinanceManager>.Instance;
                SELTAVEL_GameTests.do_Commands("wait 150", "click endOfDayScreen/continueButton", "wait 5", "click Instance_Board(Clone)", "wait 1",
                    "click listingPrefab(Clone)/selectButton#2", "wait 1");
                // The money and the price of the second offer are read while the purchase dialog
                // is open, so the payment can be checked after placing.
                int money = finance.Money, price = Singleton<HorseManager>.Instance.Get_AvailableHorseData().ElementAt(1).Price;
                SELTAVEL_GameTests.do_Commands("click okayButton", "wait 3");
                // Before it is placed, the bought horse cannot be clicked.
                Assert.False(Program.Do_Command("click Instance_Horse(Clone)"));
                HorseArea_Stable box = Object.FindFirstObjectByType<Instance_Stable>().GetComponentsInChildren<HorseArea_Stable>()[0];
                do_CameraOver(box.GetComponent<Collider>());
                SELTAVEL_GameTests.do_Commands("click HorsePlacer/placeButton", "wait 2");
                Instance_Horse horse = box.Get_Horse();
                Assert.Equal(money - price, finance.Money);

                SELTAVEL_GameTests.do_Commands("wait 150", "click endOfDayScreen/continueButton", "wait 10", "click Instance_Horse(Clone)", "wait 2");
                // On the second day, brushing is already due when the horse's window opens.
                Assert.Equal(HorseCarePhase.NeedsAttention, get_Phase(horse.Get_HorseData(), HorseCareType.Brush));
                SELTAVEL_GameTests.do_Commands("click careButtons/water/button", "click careButtons/brush/button", "click careButtons/manure/button");
                Assert.All(new[] { HorseCareType.Water, HorseCareType.Brush, HorseCareType.RemoveManure },
                    care => Assert.Equal(HorseCarePhase.Satisfied, get_Phase(horse.Get_HorseData(), care)));
                // Removing manure once adds manurePerDay to the building manager's count.
                Assert.Equal(Instance_Horse.manurePerDay, Singleton<BuildingManager>.Instance.Get_ManureCount());

                SELTAVEL_GameTests.do_Commands("click HorseFocus/moveButton", "wait 3");
                Instance_Paddock paddock = Object.FindFirstObjectByType<Instance_Paddock>();
                do_CameraOver(paddock.GetComponentInChildren<HorseArea_Outside>().GetComponent<Collider>());
                SELTAVEL_GameTests.do_Commands("click HorsePlacer/placeButton", "wait 2");
                Assert.True(horse.Get_IsOutside(out _));
                Assert.Equal(1, paddock.Get_HorseCount());

                (money, price) = (finance.Money, Singleton<HorseManager>.Instance.Get_HorseSellPrice(horse.Get_HorseData()));
                SELTAVEL_GameTests.do_Commands("click Instance_Horse(Clone)", "wait 2", "click infoButton", "wait 1", "click sellHorseButton", "wait 1",
                    "click okayButton", "wait 1");
                Assert.Equal(money + price, finance.Money);
                Assert.Equal(0, Singleton<HorseManager>.Instance.Get_HorseCount(HorseType.Personal));
            });
        }

        [Fact]
        public void A_horse_bought_without_the_money_is_refused_and_its_box_stays_free()
        {
            SELTAVEL_GameTests.do_Play(() =>
            {
                FinanceManager finance = Singleton<FinanceManager>.Instance;
                SELTAVEL_CharacterTests.do_NextDay();
                // This leaves 15 money, too little for any offered horse.
                finance.Do_ForceSubtractMoney(finance.Money - 15, FinancialHistoryType.CHEAT);
                Instance_Stable stable = SELTAVEL_CharacterTests.do_BuyHorse();
                Assert.NotNull(GameObject.Find("Window_Popup(Clone)"));
                // A refused purchase changes nothing: the money, the stable and the manager's
                // counts stay as they were.
                Assert.Equal(15, finance.Money);
                Assert.Equal(0, stable.Get_HorseCount());
                Assert.Equal(0, Singleton<HorseManager>.Instance.Get_HorseCount());
                stable.Do_WriteData(out SaveFileData saved);
                // The saved box slots are all 0, so no horse is written into any box.
                Assert.Equal("[0,0,0,0]", saved.Get_Value("stabled_horses", null));
            });
        }

        static HorseCarePhase get_Phase(HorseData_Stabled horse, HorseCareType careType)
        {
            // Only the phase is used, and the remaining time is discarded.
            horse.Get_TimerState(careType, out HorseCarePhase phase, out _);
            return phase;
        }

        [Fact]
        public void Care_left_unattended_turns_overdue_with_game_time_and_neglected_at_the_end_of_the_day()
        {
            HorseData_Stabled horse = do_BuyAndPlaceHorse();
            HorseManager manager = Singleton<HorseManager>.Instance;
            TimeManager time = Singleton<TimeManager>.Instance;
            // Reading an empty save resets the clock, and 5x speed lets the wait below reach the
            // overdue time.
            time.Do_ReadData(new SaveFile(), false);
            time.Do_SetTimeMultiplier(5);
            int health = horse.Get_Health().PointsValue, happiness = horse.Get_Happiness().PointsValue;

            manager.On_StartOfDay(time.CurrentDay);
            Assert.Equal(HorseCarePhase.NeedsAttention, get_Phase(horse, HorseCareType.PrimaryFood));
            // PowerFood has no timer for this horse, so its phase is Null rather than a due state.
            Assert.Equal(HorseCarePhase.Null, get_Phase(horse, HorseCareType.PowerFood));
            Assert.True(horse.Do_PlayerCareForHorse(HorseCareType.Water));
            // With no care overdue, the personal productivity equals the horse's ride
            // productivity.
            Assert.Equal(horse.Get_RideProductivity(), manager.Get_PersonalHorseProductivity());

            Assert.True(EngineLoop.Do_RunUntil(() => get_Phase(horse, HorseCareType.PrimaryFood) == HorseCarePhase.Overdue));
            // Food turns overdue overdueAfterSteps minute steps after the day's start hour, so the
            // clock stops exactly there.
            Assert.Equal(TimeManager.dayStartHour * TimeManager.minuteStepsPerHour + HorseCareTimer_Daily.overdueAfterSteps, time.CurrentTime.Get_TotalMinuteSteps());
            // One overdue care is enough to drop the productivity to 0.
            Assert.Equal(0, manager.Get_PersonalHorseProductivity());

            manager.On_EndOfDay(time.CurrentDay);
            Assert.Equal(HorseCarePhase.Neglected, get_Phase(horse, HorseCareType.PrimaryFood));
            Assert.Equal(HorseCarePhase.Satisfied, get_Phase(horse, HorseCareType.Water));
            Assert.Equal(ExclemationState.Red, horse.Get_ExclemationState());
            // Food, manure and straw cost 5 health and 5 happiness each, brushing 10 happiness; water was given.
            Assert.Equal(health - 15, horse.Get_Health().PointsValue);
            Assert.Equal(happiness - 25, horse.Get_Happiness().PointsValue);
        }

        [Fact]
        public void Hoof_care_falls_due_after_its_days_worsens_every_three_days_and_the_hoofsmith_resets_it()
        {
            HorseData_Stabled horse = do_BuyAndPlaceHorse();
            HorseManager manager = Singleton<HorseManager>.Instance;
            int day = 0;
            while (get_Phase(horse, HorseCareType.HoofSmith) == HorseCarePhase.Satisfied && day < 100) manager.On_EndOfDay(day++);
            Assert.InRange(day, 1, 56);
            HorseCarePhase[] phases = Enumerable.Range(0, 6).Select(_ => { manager.On_EndOfDay(day++); return get_Phase(horse, HorseCareType.HoofSmith); }).ToArray();
            // Counting the day end that stopped the loop, the phase is NeedsAttention for three
            // days and Overdue for three, then Neglected on the seventh.
            Assert.Equal(new[] { HorseCarePhase.NeedsAttention, HorseCarePhase.NeedsAttention, HorseCarePhase.Overdue,
                HorseCarePhase.Overdue, HorseCarePhase.Overdue, HorseCarePhase.Neglected }, phases);

            Assert.True(horse.Do_SpecialistCare(HorseCareType.HoofSmith));
            horse.Get_TimerState(HorseCareType.HoofSmith, out HorseCarePhase phase, out GameTime left);
            Assert.Equal(HorseCarePhase.Satisfied, phase);
            // Integer division gives 55 whole days left until hoof care is due again.
            Assert.Equal(55, left.Get_TotalMinuteSteps() / TimeManager.minuteStepsPerDay);
        }

        [Fact]
        public void A_bought_horse_is_paid_for_stabled_saved_and_read_back()
        {
            HorseData_Stabled bought = do_BuyAndPlaceHorse();
            HorseManager manager = Singleton<HorseManager>.Instance;
            Assert.Equal(1, manager.Get_HorseCount(HorseType.Personal));
            Assert.True(Singleton<FinanceManager>.Instance.Money < 25000);
            // The offer count is taken before the round trip, so the next asserts can show that
            // reading data leaves the offers unchanged.
            int offers = manager.Get_AvailableHorseData().Count();
            Assert.DoesNotContain(manager.Get_AvailableHorseData(), offered => offered.Get_ID().Equals(bought.Get_ID()));
            // Health is changed so the round trip must carry a value that differs from a fresh
            // horse.
            bought.Do_ModifyHealth(-123);

            SaveFile saveFile = new SaveFile();
            manager.Do_WriteData(saveFile);
            // The data goes through bytes and back, so only what the serializer writes comes back.
            manager.Do_ReadData(SaveFile.Do_DeserializeFromBytes(SaveFile.Do_SerializeToBytes(saveFile)));

            HorseData_Stabled read = manager.Get_StabledHorseData().Single();
            // The read horse is a new object that carries the same ID and fields.
            Assert.NotSame(bought, read);
            Assert.Equal(offers, manager.Get_AvailableHorseData().Count());
            Assert.Equal(bought.Get_ID(), read.Get_ID());
            Assert.Equal((bought.Name, bought.Gender, bought.Variant, bought.Type, bought.BaseProductivity, bought.StabledSinceDay),
                (read.Name, read.Gender, read.Variant, read.Type, read.BaseProductivity, read.StabledSinceDay));
            Assert.Equal(bought.Get_Health().PointsValue, read.Get_Health().PointsValue);
            Assert.Equal(bought.Get_Happiness().PointsValue, read.Get_Happiness().PointsValue);
            Assert.Equal(bought.Get_CaregiverBurden(), read.Get_CaregiverBurden());
            // Skip(1) leaves out the enum's first value, and every other care type must have a
            // timer on both horses.
            foreach (HorseCareType careType in System.Enum.GetValues<HorseCareType>().Skip(1))
            {
                Assert.True(bought.Get_TimerState(careType, out HorseCarePhase phase, out GameTime span));
                Assert.True(read.Get_TimerState(careType, out HorseCarePhase readPhase, out GameTime readSpan));
                Assert.Equal((phase, span.Get_TotalMinuteSteps()), (readPhase, readSpan.Get_TotalMinuteSteps()));
            }
        }
    }
}
