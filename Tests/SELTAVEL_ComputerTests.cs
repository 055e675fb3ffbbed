/*
 * Plays the game through the Player's text commands to check the house computer: the start menu
 * opens one program at a time, deliveries are paid for and arrive, and the customers, bank and
 * employees programs follow the quest unlocks. Each test runs inside do_Play and grants its
 * unlocks straight through QuestManager. It then checks manager state and the text of UI objects
 * found by name. The computer must be clicked open before its start menu is used. The tests close
 * it with the power button before moving days on with do_NextDays.
 */
using System.Linq;
using SELTAVEL;
using UnityEngine;
using Xunit;
using static Tests.SELTAVEL_GameTests;

namespace Tests
{
    /// <summary> The house's computer and its programs, through the Player's commands; the unlocks are those the quests give. </summary>
    public class SELTAVEL_ComputerTests : EngineTest
    {
        /// <summary>
        /// Reopens the start menu for every program, so callers can switch programs without closing
        /// the computer. It ends with a short wait before the caller inspects the result.
        /// </summary>
        static void do_OpenProgram(string button) => do_Commands("click startButton", "click " + button, "wait 1");

        /// <summary>
        /// Each day takes one cycle: a wait of 150, then a press on continue on the end-of-day
        /// screen. The loop therefore needs that screen to be up after the wait. The final wait of
        /// 2 comes once, after the last day.
        /// </summary>
        static void do_NextDays(int days)
        {
            for (int i = 0; i < days; i++) do_Commands("wait 150", "click endOfDayScreen/continueButton");
            do_Commands("wait 2");
        }

        [Fact]
        public void The_start_menu_opens_each_program_alone_and_the_power_button_closes_the_computer()
        {
            do_Play(() =>
            {
                do_Commands("click computer", "wait 1");
                foreach ((string button, string screen) in new[] { ("deliveriesButton", "deliveries"), ("customersButton", "customers"),
                    ("browserButton", "browser"), ("financialsButton", "financials"), ("bankButton", "bank"), ("employeesButton", "employees"),
                    ("portfolioButton", "portfolio"), ("socialMediaButton", "socialMedia") })
                {
                    do_OpenProgram(button);
                    // The one-element array pins both the count and the name. If a program opened
                    // on top of the previous one instead of replacing it, two screens would be
                    // left and this check would fail.
                    Assert.Equal(new[] { screen }, Object.FindObjectsByType<Computer_Screen>(FindObjectsSortMode.None).Select(s => s.name));
                }
                do_Commands("click screenPowerButton", "wait 2");
                // Once the power button is pressed, no computer window may remain in the scene.
                Assert.Null(GameObject.Find("Window_Computer(Clone)"));
            });
        }

        [Fact]
        public void Hay_and_straw_ordered_together_come_the_next_day_and_an_order_the_money_doesnt_cover_is_refused()
        {
            do_Play(() =>
            {
                QuestManager.Instance.Do_AddUnlock(UnlockType.Service_Delivery);
                // The snapshot is taken before any purchase, so the money check below measures
                // only this order.
                int money = FinanceManager.Instance.Money;
                do_Commands("click computer", "wait 1");
                do_OpenProgram("deliveriesButton");
                do_Commands("click hay10/button", "click straw30/button", "click buy_continueButton", "click cart_buyButton", "wait 1");
                Assert.NotNull(GameObject.Find("done_Screen"));
                // Ten hay and thirty straw in one cart cost 5 in total.
                Assert.Equal(money - 5, FinanceManager.Instance.Money);

                do_Commands("click screenPowerButton", "wait 2");
                do_NextDays(1);
                // After one end of day the hay count still reads 0. The two counts match the order
                // only after the second.
                Assert.Equal("0", GameObject.Find("hayText").GetComponent<TMPro.TMP_Text>().text);
                do_NextDays(1);
                Assert.Equal(("10", "30"), (GameObject.Find("hayText").GetComponent<TMPro.TMP_Text>().text, GameObject.Find("strawText").GetComponent<TMPro.TMP_Text>().text));

                // Drops the money to exactly 0; the history type only labels the entry.
                FinanceManager.Instance.Do_ForceSubtractMoney(FinanceManager.Instance.Money, FinancialHistoryType.Exp_Firing);
                do_Commands("click computer", "wait 1");
                do_OpenProgram("deliveriesButton");
                do_Commands("click hay10/button", "click buy_continueButton", "click cart_buyButton", "wait 1");
                // The refused order shows this message. It must leave the money at 0 and book no
                // delivery visit for the next day.
                Assert.Equal("Je hebt niet genoeg geld voor deze bestelling.", GameObject.Find("messageText").GetComponent<TMPro.TMP_Text>().text);
                Assert.Equal(0, FinanceManager.Instance.Money);
                Assert.False(ScheduleManager_Delivery.Instance.Get_HasVisitScheduled(TimeManager.Instance.CurrentDay + 1));
            });
        }

        [Fact]
        public void Hay_that_the_hay_storage_cant_hold_is_lost_and_the_straw_storage_stays_straw_and_keeps_the_straw_of_the_same_order()
        {
            do_Play(() =>
            {
                QuestManager.Instance.Do_AddUnlock(UnlockType.Service_Delivery);
                do_Commands("click computer", "wait 1");
                do_OpenProgram("deliveriesButton");
                // Two hay30 clicks put 60 hay in the cart along with 10 straw. okayButton is
                // clicked once the purchase is done.
                do_Commands("click hay30/button", "click hay30/button", "click straw10/button", "click buy_continueButton", "click cart_buyButton", "wait 1",
                    "click okayButton", "wait 1", "click screenPowerButton", "wait 2");
                do_NextDays(2);
                // 60 hay were ordered but 30 are shown, and the straw store shows only its own 10.
                // The hay that did not fit therefore went into neither store.
                Assert.Equal(("30", "10"), (GameObject.Find("hayText").GetComponent<TMPro.TMP_Text>().text, GameObject.Find("strawText").GetComponent<TMPro.TMP_Text>().text));
            });
        }

        [Fact]
        public void The_customer_toggles_set_who_may_ask_for_a_place_once_unlocked_and_the_listing_shows_the_customers_until_the_last_is_removed()
        {
            do_Play(() =>
            {
                // Only riders are unlocked. One rider is added straight through CustomerManager so
                // that the listing has an entry to show.
                QuestManager.Instance.Do_AddUnlock(UnlockType.Customers_Riders);
                CustomerManager.Instance.Do_AcceptNewCustomer(new CustomerData(CustomerType.Rider, 0), null);
                do_Commands("click computer", "wait 1");
                do_OpenProgram("customersButton");
                // The pension blocker is looked up under its name as spelled. It is present
                // because pensions are still locked, while the rider blocker is gone.
                Assert.NotNull(GameObject.Find("alllowNewPensionCustomersBlocker"));
                Assert.Null(GameObject.Find("allowNewRiderCustomersBlocker"));
                // The test expects the click on the covered pension toggle to report false.
                Assert.False(Program.Do_Command("click allowNewPensionCustomersToggle/button"));
                Assert.Equal("1", GameObject.Find("riderCustomersText").GetComponent<TMPro.TMP_Text>().text);
                Assert.NotNull(GameObject.Find("riderLabel"));

                // Two clicks turn rider acceptance on and then off, so after the unlock it starts
                // off.
                do_Commands("click allowNewRiderCustomersToggle/button");
                Assert.True(CustomerManager.Instance.Get_IsAcceptingCustomers(CustomerType.Rider));
                do_Commands("click allowNewRiderCustomersToggle/button");
                Assert.False(CustomerManager.Instance.Get_IsAcceptingCustomers(CustomerType.Rider));

                QuestManager.Instance.Do_AddUnlock(UnlockType.Customers_Pension);
                // After the pension unlock, the computer is closed and reopened before the
                // customers program is opened again.
                do_Commands("click screenPowerButton", "wait 2", "click computer", "wait 1");
                do_OpenProgram("customersButton");
                // Removing a customer asks for confirmation. After okayButton, the rider label is
                // gone and the empty-list object shows.
                do_Commands("click removeCustomerButton", "wait 1", "click okayButton", "wait 1");
                Assert.Null(GameObject.Find("riderLabel"));
                Assert.NotNull(GameObject.Find("noCustomersObject"));
            });
        }

        [Fact]
        public void The_bank_takes_a_mortgage_only_once_unlocked_and_not_again_within_a_week()
        {
            do_Play(() =>
            {
                do_Commands("click computer", "wait 1");
                do_OpenProgram("bankButton");
                // Before the unlock, newMortgageBlocker covers the button and the click is
                // expected to report false.
                Assert.False(Program.Do_Command("click newMortgageButton"));
                Assert.NotNull(GameObject.Find("newMortgageBlocker"));

                QuestManager.Instance.Do_AddUnlock(UnlockType.Financial_Mortgage);
                // After the unlock, the bank is opened again from the start menu while the
                // computer is still on.
                do_OpenProgram("bankButton");
                do_Commands("click newMortgageButton");
                Mortgage mortgage = Assert.Single(FinanceManager.Instance.Get_Mortgages());
                // The new mortgage must be 300000 at the rate Get_NewMortgageInterest gives now,
                // compared by PointsValue.
                Assert.Equal((300000, FinanceManager.Instance.Get_NewMortgageInterest().PointsValue), (mortgage.AmountTotal, mortgage.InterestPerYear.PointsValue));
                // The available amount is written with a euro sign and a dot between the
                // thousands.
                Assert.Equal("€300.000", GameObject.Find("openAvailableText").GetComponent<TMPro.TMP_Text>().text);
                // A second mortgage right after the first is refused, and the list keeps one.
                Assert.False(Program.Do_Command("click newMortgageButton"));
                Assert.Single(FinanceManager.Instance.Get_Mortgages());
            });
        }

        [Fact]
        public void Applicants_come_for_the_unlocked_jobs_a_hired_one_works_and_the_weeks_statement_holds_the_wages()
        {
            do_Play(() =>
            {
                QuestManager.Instance.Do_AddUnlock(UnlockType.Employees_Caregivers);
                // A day passes between the unlock and the look at the applicants. By then there
                // must be three caregivers and no trainers.
                do_NextDays(1);
                do_Commands("click computer", "wait 1");
                do_OpenProgram("employeesButton");
                Assert.Equal(3, EmployeeManager.Instance.Get_EmployeesAvailable().Count(e => e.EmployeeType == EmployeeType.Caregiver));
                Assert.DoesNotContain(EmployeeManager.Instance.Get_EmployeesAvailable(), e => e.EmployeeType == EmployeeType.Trainer);

                do_Commands("click hireButton#2");
                EmployeeData_Hired caregiver = Assert.Single(EmployeeManager.Instance.Get_EmployeesHired());
                // The hired caregiver must be level 2 and hired on day 1, and the applicants drop
                // from 3 to 2.
                Assert.Equal((2, 1), (caregiver.Level, caregiver.HiredOnDay));
                Assert.Equal(2, EmployeeManager.Instance.Get_EmployeesAvailable().Count());

                do_Commands("click screenPowerButton", "wait 2");
                do_NextDays(6);
                // Hired on day 1, paid on day 7 for six days of 525 a week: 450.
                Assert.Equal(450, FinanceManager.Instance.Get_FinancialHistory().Single(h => h.Type == FinancialHistoryType.Exp_Rec_Wage).Amount);
                do_Commands("click computer", "wait 1");
                do_OpenProgram("financialsButton");
                // The expected figure is every non-income entry from day 1 on, so entries of day 0
                // are left out. It is negated and formatted by MoneyUI.Do_FormatMoney, and
                // expensesText must show exactly that string.
                int expenses = FinanceManager.Instance.Get_FinancialHistory().Where(h => !h.IsIncome && h.Day >= 1).Sum(h => h.Amount);
                Assert.Equal(MoneyUI.Do_FormatMoney(-expenses), GameObject.Find("expensesText").GetComponent<TMPro.TMP_Text>().text);
            });
        }
    }
}
