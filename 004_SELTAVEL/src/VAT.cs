/*
 * Gives the VAT rate for each rate type and computes tax on an amount that either excludes or
 * already includes it. It also picks the rate for each financial history type, and the amount
 * overload gets its rate from the type overload.
 */
using UnityEngine;
using MHUtils;
using UnityEngine.Events;

namespace SELTAVEL
{
    public static class VAT
    {
        /// <summary>
        /// The raw values are passed to Percentage unchanged; NONE and any unlisted type fall to
        /// the default of 0, so those types get a zero percentage.
        /// </summary>
        public static Percentage Get_VAT(VatType type)
        {
            int vat;
            switch (type)
            {
                case VatType.Nine:
                    vat = 90;
                    break;
                case VatType.TwentyOne:
                    vat = 210;
                    break;
                case VatType.TwentyOneTwoThirds:
                    vat = 136;
                    break;
                default:
                    vat = 0;
                    break;
            }
            return new Percentage(vat);
        }

        public static int Get_VAT(int amount, VatType type, bool includedInAmount, out int excludedAmount)
        {
            Percentage vat = Get_VAT(type);
            // With a PercentageValue of 0.21, an inclusive amount of 121 gives floor(121 / 1.21) =
            // 100 excluded and a tax of ceil(100 * 0.21) = 21. The excluded part is rounded down
            // and the tax rounded up, so the two can add up to less than the amount (122 gives 100 + 21).
            excludedAmount = includedInAmount ? Mathf.FloorToInt(amount / (1 + vat.PercentageValue)) : amount;
            return Mathf.CeilToInt(excludedAmount * vat.PercentageValue);
        }
        
        /// <summary>
        /// Gives NONE to the VAT expense itself, to no type, cheats, loans, certificates, grandma
        /// income and rewards. Pension and rider income get the two special rates, and every other
        /// type, including any new enum member, gets TwentyOne.
        /// </summary>
        public static VatType Get_Type(FinancialHistoryType type)
        {
            if (type == FinancialHistoryType.Exp_VAT ||
                type == FinancialHistoryType.NONE ||
                type == FinancialHistoryType.CHEAT ||
                type == FinancialHistoryType.Inc_Loan ||
                type == FinancialHistoryType.Inc_Certificate ||
                type == FinancialHistoryType.Inc_Grandma ||
                type == FinancialHistoryType.Inc_Reward)
            {
                return VatType.NONE;
            }
            else if (type == FinancialHistoryType.Inc_Rec_Pension)
            {
                return VatType.TwentyOneTwoThirds;
            }
            else if (type == FinancialHistoryType.Inc_Rec_Riders)
            {
                return VatType.Nine;
            }
            return VatType.TwentyOne;
        }
    }
}
