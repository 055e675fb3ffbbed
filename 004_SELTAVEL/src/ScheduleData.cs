namespace SELTAVEL
{
    /// <summary>
    /// Base for a booked service visit: the day it is due, saved with the ScheduleManager that
    /// holds it. T is the concrete type, so two visits for the same day can be combined.
    /// </summary>
    public abstract class ScheduleData<T> : ReadWriteSaveData where T : ScheduleData<T>
    {
        protected SavableInt day = new SavableInt("day");

        public int Day => day.value;

        protected ScheduleData() { }
        protected ScheduleData(int day)
        {
            this.day.value = day;
        }

        /// <summary>
        /// Merges a second booking for the same day into this one.
        /// </summary>
        public abstract void Do_Combine(T other);
    }
}
