namespace SELTAVEL
{
    /// <summary>
    /// Follows one care type of a stabled horse through the care phases, from Satisfied to
    /// NeedsAttention, Overdue and Neglected. Care sets it back to Satisfied. Turning Neglected
    /// costs the horse healthPenalty and happinessPenalty points (1000 = 100%). A care type that
    /// is not in the horse's care profile stays in the Null phase. The phase and the counter (minute
    /// steps or days, as the subclass counts) are saved in the horse's own save data.
    /// </summary>
    public abstract class HorseCareTimer
    {
        protected readonly HorseData_Stabled    horse;
        protected readonly int                  healthPenalty;
        protected readonly int                  happinessPenalty;
        protected readonly SavableInt           phase;
        protected readonly SavableInt           counter;

        public HorseCareType                    CareType                    { get; private set; }
        public HorseCarePhase                   carePhase                   { get { return (HorseCarePhase)phase.value; } }

        protected HorseCareTimer(HorseData_Stabled horse, HorseCareType careType, int healthPenalty, int happinessPenalty)
        {
            this.horse                                      = horse;
            this.healthPenalty                              = healthPenalty;
            this.happinessPenalty                           = happinessPenalty;
            CareType                                        = careType;
            phase                                           = new SavableInt("care_" + careType.ToString().ToLower() + "_phase");
            counter                                         = new SavableInt("care_" + careType.ToString().ToLower() + "_timer");
        }

        /// <summary>
        /// The time left until the phase changes next; zero when no change is coming.
        /// </summary>
        public abstract GameTime Get_Timespan();
        /// <summary>
        /// Used for a new horse: care starts satisfied.
        /// </summary>
        public abstract void Do_SetDefaultState();
        /// <summary>
        /// With silent set, the horse's exclamation icon is not refreshed.
        /// </summary>
        public abstract void Do_SetSatisfied(bool silent);

        public virtual void On_StartOfDay(int day) { }
        public virtual void On_EndOfDay(int day) { }
        public virtual void On_MinuteStep() { }

        public ExclemationState Get_ExclemationState()
        {
            switch (carePhase)
            {
                case HorseCarePhase.NeedsAttention: return ExclemationState.Yellow;
                case HorseCarePhase.Overdue:        return ExclemationState.Orange;
                case HorseCarePhase.Neglected:      return ExclemationState.Red;
                default:                            return ExclemationState.NONE;
            }
        }
        public void Do_ReadData(SaveFileData saveData)
        {
            phase.Do_Load(saveData);
            counter.Do_Load(saveData);
        }
        public void Do_SaveData(SaveFileData saveData)
        {
            phase.Do_Save(saveData);
            counter.Do_Save(saveData);
        }

        protected bool get_IsActive()
        {
            return horse.Get_CareProfileValue(CareType) != 0;
        }
        /// <summary>
        /// Minute steps from now to the end of the game day that lies days - 1 days ahead; a full
        /// day (with its night) is TimeManager.minuteStepsPerDay.
        /// </summary>
        protected static int get_StepsUntilEndOfDay(int days)
        {
            int today = MHUtils.Singleton<TimeManager>.Instance.CurrentTime.Get_TimeSpan(GameTime.DayEndTime).Get_TotalMinuteSteps();
            return System.Math.Max(today, 0) + System.Math.Max(days - 1, 0) * TimeManager.minuteStepsPerDay;
        }
        protected void do_SetPhase(HorseCarePhase carePhase, bool silent)
        {
            if (!get_IsActive()) carePhase = HorseCarePhase.Null;
            if (phase.value == (int)carePhase) return;
            phase.value                                     = (int)carePhase;
            if (!silent) MHUtils.Singleton<HorseManager>.Instance.Do_CheckExclemationStatus(horse.Get_ID());
        }
        /// <summary>
        /// Sets the Neglected phase and takes the penalties off the horse's health and happiness.
        /// </summary>
        protected void do_Neglect()
        {
            if (!get_IsActive()) return;
            horse.Do_ModifyHealth(-healthPenalty);
            horse.Do_ModifyHappiness(-happinessPenalty);
            do_SetPhase(HorseCarePhase.Neglected, false);
        }
    }
}
