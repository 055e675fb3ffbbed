using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A saved mortgage. While Open, purchases draw on AmountTotal until the open period ends;
    /// then it turns to Repaying: AmountUsed becomes the debt (and AmountTotal, the original debt
    /// that the bank's listing shows), paid back in PaymentPeriodInWeeks
    /// weekly annuities (interest on the remaining debt plus a repayment), one each week on the
    /// weekday repaying started. With nothing left to repay FinanceManager closes it.
    /// </summary>
    public class Mortgage : ReadWriteSaveData
    {
        // -KeyPoint- Keys
        public const string dataKey = "mortgage";
        private const int weeksInYear = 52;


        // -KeyPoint- Variables
        private SavableEnum<MortgagePhase> phase = new SavableEnum<MortgagePhase>("phase");
        private SavableInt amountTotal = new SavableInt("amount_total");
        private SavableInt amountUsed = new SavableInt("amount_used");
        private SavableInt amountToRepay = new SavableInt("amount_repay");
        private SavablePercentage interestPerYear = new SavablePercentage("interest");
        private SavableInt startDay = new SavableInt("start_day");
        private SavableInt openPeriodInWeeks = new SavableInt("open_weeks");
        private SavableInt paymentPeriodInWeeks = new SavableInt("payment_weeks");
        private SavableInt paymentStartDay = new SavableInt("payment_start_day", -1);
        private SavableInt paymentsMade = new SavableInt("payments_made");
        private SavableInt payedOffOnDay = new SavableInt("payed_off_day", -1);

        // -KeyPoint- Properties
        public MortgagePhase MortgagePhase => phase.EnumValue;
        public int AmountTotal => phase.EnumValue == MortgagePhase.Open ? amountTotal.value : amountUsed.value;
        public int AmountUsed => amountUsed.value;
        /// <summary>
        /// What can still be drawn; only an open mortgage can be drawn on.
        /// </summary>
        public int AmountLeft => phase.EnumValue == MortgagePhase.Open ? amountTotal.value - amountUsed.value : 0;
        public int AmountToRepay => amountToRepay.value;
        public Percentage InterestPerYear => interestPerYear.Percentage;
        public int StartDay => startDay.value;
        public int OpenPeriodInWeeks => openPeriodInWeeks.value;
        public int PaymentPeriodInWeeks => paymentPeriodInWeeks.value;
        public int PaymentStartDay => paymentStartDay.value;
        public int PayedOffOnDay => payedOffOnDay.value;


        // -KeyPoint- Constructors
        public Mortgage() { }

        public Mortgage(int startDay, int amount, Percentage interestPerYear, int openPeriodInWeeks, int paymentPeriodInWeeks)
        {
            this.phase.EnumValue = MortgagePhase.Open;
            this.startDay.value = startDay;
            this.amountTotal.value = amount;
            this.interestPerYear.PointsValue = interestPerYear.PointsValue;
            this.openPeriodInWeeks.value = openPeriodInWeeks;
            this.paymentPeriodInWeeks.value = paymentPeriodInWeeks;
        }


        // -KeyPoint- Implementation: ReadWriteSaveData
        public override string Get_DataKey()
        {
            return dataKey;
        }


        // -KeyPoint- Methods
        public void Do_PayWithMortgage(int amount)
        {
            if (amount <= 0) return;
            amountUsed.value += Mathf.Min(amount, AmountLeft);
        }

        /// <summary>
        /// Turns an open mortgage to Repaying once its open period has passed (e.g. start day 10
        /// with 4 open weeks starts repaying on day 38), with everything used as the debt. Returns
        /// whether it is repaying.
        /// </summary>
        public bool Get_ShouldStartRepaying()
        {
            int today = TimeManager.Instance.CurrentDay;
            if (phase.EnumValue == MortgagePhase.Open && today >= startDay.value + openPeriodInWeeks.value * GameDate.daysInWeek)
            {
                phase.EnumValue = MortgagePhase.Repaying;
                amountToRepay.value = amountUsed.value;
                paymentStartDay.value = today;
                paymentsMade.value = 0;
            }
            return phase.EnumValue == MortgagePhase.Repaying;
        }

        /// <summary>
        /// Pays one week's annuity on the weekday repaying started, never on the start day itself:
        /// interest is the weekly rate on the remaining debt, payment the rest of the annuity. The
        /// last week (or a debt smaller than that rest) pays off all that is left.
        /// </summary>
        public void Do_WeeklyPayments(int dayOfWeek, out int payment, out int interest)
        {
            payment = 0;
            interest = 0;

            if (phase.EnumValue != MortgagePhase.Repaying || amountToRepay.value <= 0) return;
            if (TimeManager.Instance.CurrentDay <= paymentStartDay.value) return;
            if (dayOfWeek != new GameDate(paymentStartDay.value).Get_DayOfWeek()) return;

            float weeklyInterest = Get_WeeklyInterest(InterestPerYear);
            interest = Mathf.RoundToInt(amountToRepay.value * weeklyInterest);
            payment = Mathf.Clamp(Get_WeekAnnuity() - interest, 0, amountToRepay.value);

            paymentsMade.value++;
            if (paymentsMade.value >= paymentPeriodInWeeks.value)
            {
                payment = amountToRepay.value;
            }

            amountToRepay.value -= payment;
        }

        public void Do_MarkAsClosed()
        {
            phase.EnumValue = MortgagePhase.Closed;
            amountToRepay.value = 0;
            payedOffOnDay.value = TimeManager.Instance.CurrentDay;
        }

        /// <summary>
        /// The fixed weekly annuity on what was used.
        /// </summary>
        public int Get_WeekAnnuity()
        {
            return Get_WeekAnnuity(Get_WeeklyInterest(InterestPerYear), paymentPeriodInWeeks.value, amountUsed.value);
        }

        /// <summary>
        /// The weekly rate that compounds to the yearly one over 52 weeks, e.g. 5.2% a year gives
        /// about 0.0975% a week.
        /// </summary>
        public static float Get_WeeklyInterest(Percentage interestPerYear)
        {
            return Mathf.Pow(1f + interestPerYear.PercentageValue, 1f / weeksInYear) - 1f;
        }

        /// <summary>
        /// Annuity amount * r / (1 - (1 + r)^-weeks), rounded up; without interest the amount over
        /// the weeks, e.g. 5200 over 52 weeks at 0% is 100 a week.
        /// </summary>
        public static int Get_WeekAnnuity(float weeklyInterest, int weeks, int amount)
        {
            if (amount <= 0) return 0;
            if (weeks <= 0) return amount;
            if (weeklyInterest <= 0f) return Mathf.CeilToInt((float)amount / weeks);

            double r = weeklyInterest;
            return Mathf.CeilToInt((float)(amount * r / (1d - System.Math.Pow(1d + r, -weeks))));
        }
    }
}
