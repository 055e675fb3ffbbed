using System.Collections.Generic;
using System.Linq;

namespace SELTAVEL
{
    public class ScheduleData_Doctor : ScheduleData<ScheduleData_Doctor>
    {
        private SavableEnum<HorseCareType> careType = new SavableEnum<HorseCareType>("care_type");
        private SavableList_Int horseIDs = new SavableList_Int("horses");

        public ScheduleData_Doctor() { }
        public ScheduleData_Doctor(int day, HorseCareType careType, IEnumerable<ID> horses) : base(day)
        {
            this.careType.EnumValue = careType;
            foreach (ID id in horses)
                horseIDs.Do_AddValue(id.Get_IntValue());
        }

        public override string Get_DataKey() => "scheduledata_doctor";

        public HorseCareType Get_CareType() => careType.EnumValue;
        public IEnumerable<ID> Get_HorseIDs() => horseIDs.value.Select(id => new ID(id)).ToArray();

        /// <summary>
        /// The doctor gives one kind of care per visit, so the horses are merged and the care type
        /// of the first booking stays.
        /// </summary>
        public override void Do_Combine(ScheduleData_Doctor other)
        {
            foreach (int id in other.horseIDs.value)
            {
                if (!horseIDs.Get_ContainsValue(id))
                    horseIDs.Do_AddValue(id);
            }
        }
    }
}
