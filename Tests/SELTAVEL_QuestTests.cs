/*
 * Plays a new game through Player commands to follow the boss's first quest and what comes after
 * it: his boarded horses and their rent, specialists' visits and the manure service.
 * do_StableTheBossHorses accepts quest_start and places the boss's two horses, and all but the
 * last test start from it. get_CareSteps reads a horse's remaining care time in minute steps, so
 * tests can tell a timer refreshed by care from one still running down. Days pass through
 * SELTAVEL_CharacterTests.do_NextDay. Visits are awaited with EngineLoop.Do_RunUntil under a limit
 * of 64 * 120 steps, and its result is asserted, so an event that never comes fails the test
 * rather than hanging it.
 */
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using SELTAVEL;
using UnityEngine;
using Xunit;
using static Tests.SELTAVEL_GameTests;

namespace Tests
{
    /// <summary> Quests from a new game, through the Player's commands: the boss's first quest and what follows it. </summary>
    public class SELTAVEL_QuestTests : EngineTest
    {
        /// <summary> The boss's quest_start accepted and his two horses placed in the first two boxes of the new game's stable. </summary>
        static void do_StableTheBossHorses()
        {
            // Waits 25 for the boss to arrive, talks to him, picks the first option to accept
            // quest_start, and closes his speech.
            do_Commands("wait 25", "click CharacterModel_Human(Clone)", "wait 3", "click optionButton0", "wait 3", "click AvatarSpeech/continueButton", "wait 3");
            Assert.True(Singleton<QuestManager>.Instance.Get_IsQuestActive("quest_start"));
            // Take(2) puts one horse in each of the first two boxes, in the stable's child order.
            foreach (HorseArea_Stable box in Object.FindFirstObjectByType<Instance_Stable>().GetComponentsInChildren<HorseArea_Stable>().Take(2))
            {
                // The camera is set over the centre of the box's collider, with x and z as the
                // ground coordinates, before place is clicked. The assert below then checks that
                // this box got a horse.
                Vector3 middle = box.GetComponent<Collider>().bounds.center;
                Singleton<CameraControls>.Instance.Do_SetCamera(new Vector2(middle.x, middle.z), 0.5f, 0);
                do_Commands("wait 3", "click placeButton", "wait 1");
                Assert.NotNull(box.Get_Horse());
            }
            // The final wait of 10 comes before callers check that quest_start has finished.
            do_Commands("wait 10");
        }

        /// <summary> The game time steps left on a horse's care timer. </summary>
        static int get_CareSteps(HorseData_Stabled horse, HorseCareType careType)
        {
            // Only the time left is used; the timer's other output is discarded.
            horse.Get_TimerState(careType, out _, out GameTime left);
            return left.Get_TotalMinuteSteps();
        }

        [Fact]
        public void The_boss_stables_his_two_horses_quest_start_finishes_once_with_its_reward_and_quest_manure_unlocks_the_manure_service()
        {
            do_Play(() =>
            {
                QuestManager quests = Singleton<QuestManager>.Instance;
                // The new game starts at level 1.
                Assert.Equal("1", GameObject.Find("levelText").GetComponent<TMPro.TMP_Text>().text);
                do_StableTheBossHorses();
                // Stabling both horses finishes quest_start with one pension customer (the boss),
                // two horses and 20 experience. The manure service is still locked.
                Assert.True(quests.Get_IsQuestFinished("quest_start"));
                Assert.Equal(1, Singleton<CustomerManager>.Instance.Get_CustomerCount(CustomerType.Pension));
                Assert.Equal(2, Singleton<HorseManager>.Instance.Get_HorseCount());
                Assert.Equal(20, Singleton<LevelManager>.Instance.Get_TotalExperience());
                Assert.False(quests.Get_HasUnlock(UnlockType.Service_Manure));

                // Talking to the boss again starts quest_manure, which unlocks the manure service
                // and makes quest_haystraw triggerable.
                do_Commands("click CharacterModel_Human(Clone)", "wait 3", "click AvatarSpeech/continueButton", "wait 3");
                Assert.True(quests.Get_IsQuestActive("quest_manure"));
                Assert.True(quests.Get_HasUnlock(UnlockType.Service_Manure));
                Assert.True(quests.Get_IsQuestTriggerable("quest_haystraw"));
            });
        }

        [Fact]
        public void The_boss_stays_at_the_new_games_box_rent_while_his_horses_are_cared_for()
        {
            do_Play(() =>
            {
                do_StableTheBossHorses();
                // Hay, straw and a hired caregiver let the horses be cared for through the two
                // days that follow.
                Singleton<BuildingManager>.Instance.Do_AddResources(30, StorageType.Hay);
                Singleton<BuildingManager>.Instance.Do_AddResources(30, StorageType.Straw);
                Singleton<EmployeeManager>.Instance.Do_HireEmployee(new EmployeeData_Available(EmployeeType.Caregiver, 1, 1), 1);
                CustomerData boss = Singleton<CustomerManager>.Instance.Get_Customers(CustomerType.Pension).Single();
                SELTAVEL_CharacterTests.do_NextDay();
                SELTAVEL_CharacterTests.do_NextDay();
                // After two days the boss is still the only pension customer and has no strikes.
                Assert.Equal(new[] { boss }, Singleton<CustomerManager>.Instance.Get_Customers(CustomerType.Pension));
                Assert.Equal(0, boss.Strikes);
            });
        }

        [Fact]
        public void The_boarders_rent_shows_on_the_stables_money_bag_and_a_press_claims_it()
        {
            do_Play(() =>
            {
                do_StableTheBossHorses();
                SELTAVEL_CharacterTests.do_NextDay();
                FinanceManager finance = Singleton<FinanceManager>.Instance;
                // Rent is BoxDailyRent twice, one box per boarded horse; it waits unclaimed on the
                // money bag.
                int money = finance.Money, rent = 2 * Object.FindFirstObjectByType<Instance_Stable>().BoxDailyRent;
                Assert.Equal(rent, finance.Get_UnclaimedMoney());
                // The bag shows the unclaimed amount formatted the way MoneyUI formats it.
                Assert.Equal(MoneyUI.Do_FormatMoney(rent), Object.FindFirstObjectByType<MoneyBag>().GetComponentInChildren<TMPro.TMP_Text>().text);

                // Pressing the bag adds the rent to money, zeroes the unclaimed amount and removes
                // bagObject.
                do_Commands("click moneyBag", "wait 1");
                Assert.Equal(money + rent, finance.Money);
                Assert.Equal(0, finance.Get_UnclaimedMoney());
                Assert.Null(GameObject.Find("bagObject"));
            });
        }

        [Fact]
        public void A_booked_manure_visit_empties_the_storage_on_its_day_and_finishes_quest_manure_and_a_booked_hoofsmith_visit_is_paid_once()
        {
            do_Play(() =>
            {
                QuestManager quests = Singleton<QuestManager>.Instance;
                do_StableTheBossHorses();
                // Before quest_manure starts, clicking manure removal is refused.
                do_Commands("click Instance_ManureStorage(Clone)", "wait 1");
                Assert.False(Program.Do_Command("click manureRemovalButton"));
                do_Commands("click Window_ManureStorage(Clone)/closeButton", "wait 1",
                    "click CharacterModel_Human(Clone)", "wait 3", "click AvatarSpeech/continueButton", "wait 3");
                Assert.True(quests.Get_IsQuestActive("quest_manure"));

                // The hoofsmith for the first listed horse, booked for the next day and paid on booking.
                HorseData_Stabled[] horses = Singleton<HorseManager>.Instance.Get_StabledHorseData().ToArray();
                // Threshold of 55 days in minute steps. It lies between a timer refreshed by care
                // and what an uncared new horse's timer has left after a day has passed.
                int cared = 55 * TimeManager.minuteStepsPerDay;
                // Opens the stable's hoofsmith booking, ticks the first listed horse with '#1' and
                // accepts.
                do_Commands("click Instance_Stable(Clone)", "wait 1", "click hoofsmithButton", "wait 1",
                    "click listingPrefab(Clone)/toggleButton/button#1", "click Window_HorseCareSelection(Clone)/acceptButton", "wait 1",
                    "click Window_Stable(Clone)/closeButton", "wait 1");
                // Totals, from day 0 up to the day after today, what the income statement lists
                // under Exp_Doctor, and gives 0 when there is none. The hoofsmith's fee is checked
                // against this type.
                int get_PaidToSpecialists()
                {
                    Computer_IncomeStatement.Get_IncomeStatement(new GameDate(0), new GameDate(TimeManager.Instance.CurrentDay + 1),
                        out Dictionary<FinancialHistoryType, int> amountPerType, out _, out _, out _, out _);
                    return amountPerType.GetValueOrDefault(FinancialHistoryType.Exp_Doctor);
                }
                // The fee for a one-horse visit is paid as soon as the booking is made.
                Assert.Equal(ScheduleManager_Hoofsmith.Get_CostForVisit(1), get_PaidToSpecialists());

                // The next day he shoes that horse alone; the other's timer runs on. The boss's horses are mucked out, the
                // manure man booked for the day after.
                SELTAVEL_CharacterTests.do_NextDay();
                // A timer cared for today holds its 56 days; a new horse's drew at most 56 on the first day.
                Assert.True(EngineLoop.Do_RunUntil(() => get_CareSteps(horses[0], HorseCareType.HoofSmith) >= cared, 64 * 120));
                // The second horse was not booked, so its timer stays below the 55-day threshold.
                Assert.True(get_CareSteps(horses[1], HorseCareType.HoofSmith) < cared);
                // The visit itself charges nothing beyond the booking fee.
                Assert.Equal(ScheduleManager_Hoofsmith.Get_CostForVisit(1), get_PaidToSpecialists());
                // Mucks out the two horses ('#1' and '#2'), then books manure removal for the
                // storage and closes its window.
                do_Commands("click Instance_Horse(Clone)#1", "wait 2", "click careButtons/manure/button", "click Instance_Horse(Clone)#2", "wait 2",
                    "click careButtons/manure/button", "wait 1", "click Instance_ManureStorage(Clone)", "wait 1", "click manureRemovalButton", "wait 1",
                    "click listingPrefab(Clone)/toggleButton/button", "click Window_ManureStorageSelection(Clone)/acceptButton", "wait 1",
                    "click Window_ManureStorage(Clone)/closeButton", "wait 1");
                Instance_ManureStorage storage = Singleton<BuildingManager>.Instance.Get_Buildings<Instance_ManureStorage>().Single();
                // Mucking out the two horses leaves 16 in storage, and the storage is on the
                // manure schedule.
                Assert.Equal(16, storage.StoredAmount);
                Assert.True(Singleton<ScheduleManager_Manure>.Instance.Get_IsStorageScheduled(storage));

                // The next day the manure visit empties the storage and finishes quest_manure, and
                // the total emptied counts the 16.
                SELTAVEL_CharacterTests.do_NextDay();
                Assert.True(EngineLoop.Do_RunUntil(() => quests.Get_IsQuestFinished("quest_manure"), 64 * 120));
                Assert.Equal(0, storage.StoredAmount);
                Assert.Equal(16, Singleton<ScheduleManager_Manure>.Instance.TotalManureEmptied);
            });
        }

        [Fact]
        public void A_booked_doctor_whose_day_ends_before_he_reaches_the_stable_gives_the_booked_care_not_hoof_care_and_counts_as_his_visit()
        {
            do_Play(() =>
            {
                do_StableTheBossHorses();
                HorseData_Stabled[] horses = Singleton<HorseManager>.Instance.Get_StabledHorseData().ToArray();
                // Books deworming for both listed horses with '#1' and '#2'.
                do_Commands("click Instance_Stable(Clone)", "wait 1", "click dewormingButton", "wait 1", "click listingPrefab(Clone)/toggleButton/button#1",
                    "click listingPrefab(Clone)/toggleButton/button#2", "click Window_HorseCareSelection(Clone)/acceptButton", "wait 1", "click Window_Stable(Clone)/closeButton", "wait 1");

                SELTAVEL_CharacterTests.do_NextDay();
                // Waits until the doctor has made his one visit, then ends the day through the
                // end-day button and its screen.
                Assert.True(EngineLoop.Do_RunUntil(() => Singleton<ScheduleManager_Doctor>.Instance.TotalVisits == 1, 64 * 120));
                do_Commands("click endDayButton", "wait 8", "click endOfDayScreen/continueButton", "wait 3");
                // Both timers last 56 days from care; a new horse's were drawn 1 to 56 days before, so the cared one leads.
                Assert.All(horses, horse => Assert.True(get_CareSteps(horse, HorseCareType.Deworming) > get_CareSteps(horse, HorseCareType.HoofSmith)));
            });
        }

        [Fact]
        public void A_quest_without_objectives_runs_on_success_when_accepted_and_on_done_once_when_finished()
        {
            int successes = 0, dones = 0;
            // A quest with no objectives and the Tiny reward; the first delegate counts successes
            // and on_done counts completions.
            Quest quest = new Quest("quest_test", LocString.Null, null, QuestReward.Tiny, () => successes++, on_done: () => dones++);
            // Accepting it finishes it at once: each delegate runs once, the quest counts as
            // finished, and the Tiny reward gives 10 experience.
            Singleton<QuestManager>.Instance.Do_AcceptQuest(quest);
            Assert.Equal((1, 1), (successes, dones));
            Assert.True(Singleton<QuestManager>.Instance.Get_IsQuestFinished("quest_test"));
            Assert.Equal(10, Singleton<LevelManager>.Instance.Get_TotalExperience());
        }
    }
}
