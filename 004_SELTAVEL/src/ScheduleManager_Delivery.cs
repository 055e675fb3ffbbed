/*
 * Delivery service that, on top of the shared scheduling, keeps saved totals of deliveries, speed
 * deliveries and goods per storage type, and sends each due visit to one deliveryman per day. That
 * deliveryman is reused while present and not leaving, so several visits on one day add their
 * deliveries to the same character. The reference is dropped at end of day.
 */
using System;
using System.Collections.Generic;
using MH_UI;
using MHUtils;
using Newtonsoft.Json;
using UnityEngine;

namespace SELTAVEL
{
    public class ScheduleManager_Delivery : ScheduleManager<ScheduleManager_Delivery, ScheduleData_Delivery>
    {
        private SavableInt totalDeliveries = new("stats_deliveries");
        private SavableInt totalSpeedDeliveries = new("stats_speedrequests");
        private SavableList_Int totalDeliveredGoods = new("stats_deliveredgoods");

        private CharacterInstance_Deliveryman deliveryman;

        public int TotalDeliveries => totalDeliveries.value;
        public int TotalSpeedDeliveries => totalSpeedDeliveries.value;

        public override void Do_ReadData(SaveFile saveFile)
        {
            base.Do_ReadData(saveFile);

            // Pads the per-type goods list with zeros up to the number of StorageType values, so
            // indexing by type stays in range when a save holds fewer entries.
            int storageTypes = Enum.GetValues(typeof(StorageType)).Length;
            while (totalDeliveredGoods.length < storageTypes)
                totalDeliveredGoods.Do_AddValue(0);
        }

        public override string Get_DataKey() => "service_delivery";

        #region Query
        public bool Get_IsDoingSpeedVisit()
        {
            if (deliveryman == null)
                return false;
            return deliveryman.Get_IsSpeedDelivery();
        }
        public int Get_DeliveredGoodsCount(StorageType type)
        {
            // The enum's integer value is the list index, which matches the padding done on load.
            int typeID = Convert.ToInt32(type);
            return totalDeliveredGoods.value[typeID];
        }
        #endregion

        #region Commands
        public void Do_SaveDelivery(bool isSpeedDelivery, IEnumerable<Delivery> deliveries)
        {
            totalDeliveries.value++;
            if (isSpeedDelivery)
                totalSpeedDeliveries.value++;

            foreach (var deliveryItem in deliveries)
            {
                int type = Convert.ToInt32(deliveryItem.type);
                totalDeliveredGoods.value[type] += deliveryItem.amount;
            }
        }
        #endregion

        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);
            deliveryman = null;
        }

        protected override GameTime get_PreferredVisitTime() => GameTime.Random(6, 10);
        protected override GameTime get_LatestVisitTime() => new GameTime(18, 0);
        protected override void do_Visit(ScheduleData_Delivery serviceData)
        {
            // A new deliveryman is requested only when none exists or the current one is leaving,
            // and the callback starts its behaviour.
            if (deliveryman == null || deliveryman.IsLeaving)
            {
                deliveryman = CharacterManager.Instance.Get_Character<CharacterInstance_Deliveryman>(CharacterIdentity.Deliveryman, (character) =>
                {
                    character.Do_StartBehaviour();
                });
            }

            deliveryman.Do_AddDeliveries(serviceData.IsSpeedDelivery, serviceData.Get_Deliveries());
        }
    }
}
