namespace SELTAVEL
{
    /// <summary>
    /// Care needed once every day (food, water, manure, straw, brushing). Care given today lasts
    /// until the next day starts, which makes it NeedsAttention. Left for half a game day it
    /// turns Overdue, and a day that ends without the care makes it Neglected, with the penalty,
    /// again for every further day.
    /// </summary>
    public class HorseCareTimer_Daily : HorseCareTimer
    {
        public const int overdueAfterSteps = TimeManager.minuteStepsPerGameDay / 2;

        public HorseCareTimer_Daily(HorseData_Stabled horse, HorseCareType careType, int healthPenalty, int happinessPenalty)
            : base(horse, careType, healthPenalty, happinessPenalty) { }

        public override GameTime Get_Timespan()
        {
            switch (carePhase)
            {
                case HorseCarePhase.Satisfied:
                case HorseCarePhase.Overdue:        return new GameTime(get_StepsUntilEndOfDay(1));
                case HorseCarePhase.NeedsAttention: return new GameTime(counter.value);
                default:                            return new GameTime(0);
            }
        }
        public override void Do_SetDefaultState()
        {
            Do_SetSatisfied(true);
        }
        public override void Do_SetSatisfied(bool silent)
        {
            counter.value                                   = 0;
            do_SetPhase(HorseCarePhase.Satisfied, silent);
        }
        public override void On_StartOfDay(int day)
        {
            if (carePhase == HorseCarePhase.Neglected) return;
            counter.value                                   = overdueAfterSteps;
            do_SetPhase(HorseCarePhase.NeedsAttention, false);
        }
        public override void On_EndOfDay(int day)
        {
            if (carePhase == HorseCarePhase.NeedsAttention || carePhase == HorseCarePhase.Overdue || carePhase == HorseCarePhase.Neglected)
                do_Neglect();
        }
        public override void On_MinuteStep()
        {
            if (carePhase != HorseCarePhase.NeedsAttention) return;
            counter.value                                   -= 1;
            if (counter.value <= 0) do_SetPhase(HorseCarePhase.Overdue, false);
        }
    }
}
