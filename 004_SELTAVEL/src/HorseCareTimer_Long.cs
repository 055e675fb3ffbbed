using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Care needed every few days (dentist, hoofsmith, deworming, time outside), counted in days
    /// at the end of each day. Care lasts interval days, then the care NeedsAttention; every
    /// graceDays after that it gets one phase worse, to Overdue and then Neglected, and the
    /// penalty is taken on turning Neglected and every graceDays it stays so.
    /// </summary>
    public class HorseCareTimer_Long : HorseCareTimer
    {
        private readonly int interval;
        private readonly int graceDays;

        public HorseCareTimer_Long(HorseData_Stabled horse, HorseCareType careType, int interval, int graceDays, int healthPenalty, int happinessPenalty)
            : base(horse, careType, healthPenalty, happinessPenalty)
        {
            this.interval                                   = interval;
            this.graceDays                                  = graceDays;
        }

        public override GameTime Get_Timespan()
        {
            if (carePhase == HorseCarePhase.Null) return new GameTime(0);
            return new GameTime(get_StepsUntilEndOfDay(counter.value));
        }
        /// <summary>
        /// A new horse had this care some time ago: it lasts 1 to interval more days.
        /// </summary>
        public override void Do_SetDefaultState()
        {
            Do_SetSatisfied(true);
            counter.value                                   = Random.Range(1, interval + 1);
        }
        public override void Do_SetSatisfied(bool silent)
        {
            counter.value                                   = interval;
            do_SetPhase(HorseCarePhase.Satisfied, silent);
        }
        public override void On_EndOfDay(int day)
        {
            if (carePhase == HorseCarePhase.Null) return;
            counter.value                                   -= 1;
            if (counter.value > 0) return;

            counter.value                                   = graceDays;
            switch (carePhase)
            {
                case HorseCarePhase.Satisfied:      do_SetPhase(HorseCarePhase.NeedsAttention, false); break;
                case HorseCarePhase.NeedsAttention: do_SetPhase(HorseCarePhase.Overdue, false); break;
                default:                            do_Neglect(); break;
            }
        }
    }
}
