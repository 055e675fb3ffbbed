namespace SELTAVEL
{
    public class ScheduleData_Grandma : ScheduleData<ScheduleData_Grandma>
    {
        private SavableEnum<GrandmaVisitReason> visitReason = new SavableEnum<GrandmaVisitReason>("reason");

        public GrandmaVisitReason VisitReason => visitReason.EnumValue;

        public ScheduleData_Grandma() { }
        public ScheduleData_Grandma(int day, GrandmaVisitReason visitReason) : base(day)
        {
            this.visitReason.EnumValue = visitReason;
        }

        public override string Get_DataKey() => "scheduledata_grandma";
        /// <summary>
        /// A booking with a reason wins over one without, so a bailout is never lost to a plain
        /// visit.
        /// </summary>
        public override void Do_Combine(ScheduleData_Grandma other)
        {
            if (other.VisitReason != GrandmaVisitReason.NONE)
                visitReason.EnumValue = other.VisitReason;
        }
    }
}
