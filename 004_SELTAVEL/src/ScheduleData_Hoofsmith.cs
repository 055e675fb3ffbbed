using System.Collections.Generic;
using System.Linq;

namespace SELTAVEL
{
    public class ScheduleData_Hoofsmith : ScheduleData<ScheduleData_Hoofsmith>
    {
        private SavableList_Int horseIDs = new SavableList_Int("horses");

        public ScheduleData_Hoofsmith() { }
        public ScheduleData_Hoofsmith(int day, IEnumerable<ID> horses) : base(day)
        {
            foreach (ID id in horses)
                horseIDs.Do_AddValue(id.Get_IntValue());
        }

        public override string Get_DataKey() => "scheduledata_hoofsmith";

        public IEnumerable<ID> Get_HorseIDs() => horseIDs.value.Select(id => new ID(id)).ToArray();

        /// <summary>
        /// The horses of both bookings are seen on the one visit; a horse booked twice is seen once.
        /// </summary>
        public override void Do_Combine(ScheduleData_Hoofsmith other)
        {
            foreach (int id in other.horseIDs.value)
            {
                if (!horseIDs.Get_ContainsValue(id))
                    horseIDs.Do_AddValue(id);
            }
        }
    }
}
