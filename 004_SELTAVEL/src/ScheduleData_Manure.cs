using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTAVEL
{
    /// <summary>
    /// A manure pick-up: the storages to empty, whether it is a same-day speed visit and the price
    /// agreed when it was booked.
    /// </summary>
    public class ScheduleData_Manure : ScheduleData<ScheduleData_Manure>
    {
        private SavableBool isSpeedVisit = new SavableBool("speed");
        private SavableInt cost = new SavableInt("cost");
        private SavableList_Int storageIDs = new SavableList_Int("storages");

        public bool IsSpeedVisit => isSpeedVisit.BoolValue;
        public int Cost => cost.value;

        public ScheduleData_Manure() { }
        public ScheduleData_Manure(bool isSpeedVisit, int day, IEnumerable<ID> storages, int cost) : base(day)
        {
            this.isSpeedVisit.BoolValue = isSpeedVisit;
            this.cost.value = cost;
            foreach (ID id in storages)
            {
                if (!storageIDs.Get_ContainsValue(id.Get_IntValue()))
                    storageIDs.Do_AddValue(id.Get_IntValue());
            }
        }

        public override string Get_DataKey() => "scheduledata_manure";

        public bool Get_ContainsID(ID id) => storageIDs.Get_ContainsValue(id.Get_IntValue());
        public IEnumerable<ID> Get_IDs() => storageIDs.value.Select(id => new ID(id)).ToArray();

        public void Do_IterateIDs(Action<ID> action)
        {
            foreach (int id in storageIDs.value.ToArray())
                action(new ID(id));
        }

        /// <summary>
        /// Both prices are owed and every storage is emptied once; one speed booking makes the
        /// whole visit a speed visit.
        /// </summary>
        public override void Do_Combine(ScheduleData_Manure other)
        {
            cost.value += other.Cost;
            isSpeedVisit.BoolValue |= other.IsSpeedVisit;
            foreach (int id in other.storageIDs.value)
            {
                if (!storageIDs.Get_ContainsValue(id))
                    storageIDs.Do_AddValue(id);
            }
        }
    }
}
