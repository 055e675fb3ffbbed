/*
 * Keeps the ordered goods as one flat int list that alternates storage type number and amount, so
 * each type appears in at most one pair. Both the constructor and Do_Combine add goods through
 * do_AddGoods, which merges amounts of a type already listed. Get_Deliveries reads the list back
 * two values at a time.
 */
using System;
using System.Collections.Generic;

namespace SELTAVEL
{
    /// <summary>
    /// An ordered delivery of goods. The goods are saved as pairs of storage type and amount.
    /// </summary>
    public class ScheduleData_Delivery : ScheduleData<ScheduleData_Delivery>
    {
        private SavableBool isSpeedDelivery = new SavableBool("speed");
        private SavableList_Int goods = new SavableList_Int("goods");

        public bool IsSpeedDelivery => isSpeedDelivery.BoolValue;

        public ScheduleData_Delivery() { }
        public ScheduleData_Delivery(bool isSpeedDelivery, int day, IEnumerable<Delivery> deliveries) : base(day)
        {
            this.isSpeedDelivery.BoolValue = isSpeedDelivery;
            foreach (Delivery delivery in deliveries)
                do_AddGoods(delivery.type, delivery.amount);
        }

        public override string Get_DataKey() => "scheduledata_delivery";

        public IEnumerable<Delivery> Get_Deliveries()
        {
            List<Delivery> deliveries = new List<Delivery>();
            // Stepping by two while i + 1 < length skips a trailing unpaired value; for example,
            // [2, 5, 3] yields only type 2 with amount 5.
            for (int i = 0; i + 1 < goods.length; i += 2)
                deliveries.Add(new Delivery((StorageType)goods.value[i], goods.value[i + 1]));
            return deliveries;
        }

        /// <summary>
        /// Goods of the same type are added together; one speed order makes the whole delivery a
        /// speed delivery.
        /// </summary>
        public override void Do_Combine(ScheduleData_Delivery other)
        {
            // Once either booking is a speed order, the flag stays set.
            isSpeedDelivery.BoolValue |= other.IsSpeedDelivery;
            foreach (Delivery delivery in other.Get_Deliveries())
                do_AddGoods(delivery.type, delivery.amount);
        }

        private void do_AddGoods(StorageType type, int amount)
        {
            int typeID = Convert.ToInt32(type);
            for (int i = 0; i + 1 < goods.length; i += 2)
            {
                // A matching type adds to its amount, so [2, 5] plus type 2 with amount 3 becomes
                // [2, 8]; a new type is appended as a fresh pair.
                if (goods.value[i] == typeID)
                {
                    goods.value[i + 1] += amount;
                    return;
                }
            }
            goods.Do_AddValue(typeID);
            goods.Do_AddValue(amount);
        }
    }
}
