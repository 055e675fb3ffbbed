/*
 * Realtor visit entry with a fixed save key; merging a same-day entry leaves the existing one
 * unchanged.
 */
namespace SELTAVEL
{
    public class ScheduleData_Realtor : ScheduleData<ScheduleData_Realtor>
    {
        public ScheduleData_Realtor() { }
        public ScheduleData_Realtor(int day) : base(day) { }

        public override string Get_DataKey() => "scheduledata_realtor";
        public override void Do_Combine(ScheduleData_Realtor other) { }
    }
}
