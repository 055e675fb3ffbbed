using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// One entry of FinanceManager's history, stored as (day, amount, type). The amount is always
    /// positive; the type tells income (Inc_..., and CHEAT money) from expenses (Exp_...), and
    /// recurring entries (..._Rec_...) from one-off ones.
    /// </summary>
    public class FinancialHistory
    {
        // -KeyPoint- Properties
        public int Day { get; private set; }
        public int Amount { get; private set; }
        public FinancialHistoryType Type { get; private set; }

        public GameDate Date => new GameDate(Day);
        public bool IsIncome => !Type.ToString().StartsWith("Exp_");
        public bool IsRecurring => Type.ToString().Contains("_Rec_");
        /// <summary>
        /// The amount as it changed the money: negative for expenses.
        /// </summary>
        public int SignedAmount => IsIncome ? Amount : -Amount;


        // -KeyPoint- Constructors
        public FinancialHistory(Vector3Int v3)
        {
            Day = v3.x;
            Amount = v3.y;
            Type = (FinancialHistoryType)v3.z;
        }
    }
}
