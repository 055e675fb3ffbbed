using System.Collections.Generic;
using System.Linq;
using SELTAVEL;
using Xunit;

namespace Tests
{
    /// <summary> FinanceManager's money and mortgages, day by day as the end-of-day screen starts each day. </summary>
    public class SELTAVEL_FinanceTests : EngineTest
    {
        static Dictionary<int, int> get_PerDay(FinancialHistoryType type) =>
            FinanceManager.Instance.Get_FinancialHistory().Where(h => h.Type == type).ToDictionary(h => h.Day, h => h.Amount);

        [Fact]
        public void A_mortgage_is_paid_weekly_with_interest_and_ends_once_paid_off()
        {
            TimeManager.Instance.Do_SetToNextDay();
            FinanceManager finance = FinanceManager.Instance;
            // 10000 at 10% a year, drawn in the open week from day 1, repaid in 4 weeks from day 8.
            finance.Do_AddNewMortgage(new Mortgage(1, 10000, new Percentage(100), 1, 4));
            Assert.True(finance.Do_PayWithMortgage(10000, FinancialHistoryType.Exp_Construction));
            Assert.False(finance.Get_HasMortgage(out _));

            for (int day = 2; day <= 43; day++)
            {
                TimeManager.Instance.Do_SetToNextDay();
                finance.On_StartOfDay(TimeManager.Instance.CurrentDay);
            }

            // Annuity 2512 a week; interest is the weekly rate (0.18%) on the debt left, the last week pays the rest.
            Assert.Equal(new Dictionary<int, int> { [15] = 2494, [22] = 2498, [29] = 2503, [36] = 2505 }, get_PerDay(FinancialHistoryType.Exp_Rec_MortgagePayment));
            Assert.Equal(new Dictionary<int, int> { [15] = 18, [22] = 14, [29] = 9, [36] = 5 }, get_PerDay(FinancialHistoryType.Exp_Rec_MortgageInterest));
            Assert.Equal(0, finance.Get_MortgageCount());
            Assert.Equal(-10046, finance.Money);
        }

        [Fact]
        public void Buying_more_than_the_money_allows_is_refused()
        {
            FinanceManager finance = FinanceManager.Instance;
            finance.Do_AddMoney(500, FinancialHistoryType.CHEAT);

            Assert.False(finance.Get_HasEnoughMoney(501));
            Assert.False(finance.Do_SubtractMoney(501, FinancialHistoryType.Exp_BuyHorse));
            Assert.Equal(500, finance.Money);

            Assert.True(finance.Do_SubtractMoney(500, FinancialHistoryType.Exp_BuyHorse));
            Assert.Equal(0, finance.Money);
            // What must be paid is still taken, into debt.
            finance.Do_ForceSubtractMoney(200, FinancialHistoryType.Exp_Firing);
            Assert.Equal(-200, finance.Money);
            // In debt, a purchase paid wholly by mortgage leaves nothing to pay in cash.
            Assert.True(finance.Get_HasEnoughMoney(0));
        }
    }
}
