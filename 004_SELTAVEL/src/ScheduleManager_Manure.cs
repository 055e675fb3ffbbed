/*
 * Manure removal, priced at 25 per storage plus 20 for a speed visit. The class keeps saved visit
 * and emptying totals and sends each due entry to one manureman as a stop. Visits must start by
 * 15:00 and need at least the speed fee in funds. Questions about today's storages and speed are
 * answered from the stored visit data until the manureman exists, and after that by the character.
 */
using System;
using System.Collections.Generic;
using MH_UI;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ScheduleManager_Manure : ScheduleManager<ScheduleManager_Manure, ScheduleData_Manure>
    {
        #region Variables
        public const int costPerStorage = 25;
        public const int speedRemovalCost = 20;

        private SavableInt totalVisits = new SavableInt("stats_visits");
        private SavableInt totalSpeedVisits = new SavableInt("stats_speedvisits");
        private SavableInt totalStoragesEmptied = new SavableInt("stats_storages_emptied");
        private SavableInt totalManureEmptied = new SavableInt("stats_manure_emptied");

        private CharacterInstance_Manureman manureman;
        #endregion
        #region Properties
        public override string Get_DataKey() => "service_manure";

        public int TotalVisits => totalVisits.value;
        public int TotalSpeedVisits => totalSpeedVisits.value;
        public int TotalStoragesEmptied => totalStoragesEmptied.value;
        public int TotalManureEmptied => totalManureEmptied.value;
        #endregion

        #region Query
        /// <summary>
        /// Scans every future entry, not just one day, so a storage in any scheduled visit counts.
        /// </summary>
        public bool Get_IsStorageScheduled(Instance_ManureStorage storage)
        {
            ID id = storage.Get_ID();
            foreach (ScheduleData_Manure scheduledVisit in scheduledVisits)
            {
                if (scheduledVisit.Get_ContainsID(id))
                    return true;
            }
            return false;
        }
        public bool Get_IsStorageScheduledToday(Instance_ManureStorage storage)
        {
            // Before the manureman is spawned, the answer comes from the visit data stored by
            // Do_VisitToday, and with no such data it is false.
            if (manureman == null)
            {
                if (visitDataToday == null)
                    return false;
                return visitDataToday.Get_ContainsID(storage.Get_ID());
            }
            return manureman.Get_HasStorageInQueue(storage);
        }
        public bool Get_IsDoingSpeedVisit()
        {
            // Same fallback as above: the stored visit data answers until a manureman exists.
            if (manureman == null)
            {
                if (visitDataToday == null)
                    return false;
                return visitDataToday.IsSpeedVisit;
            }
            return manureman.Get_IsSpeedVisit();
        }
        /// <summary>
        /// Three storages on a speed visit cost 3 × 25 + 20 = 95, and 75 without speed.
        /// </summary>
        public int Get_CostToEmpty(int storages, bool isSpeedVisit)
        {
            int cost = storages * costPerStorage;
            if (isSpeedVisit)
                cost += speedRemovalCost;
            return cost;
        }
        #endregion

        #region Commands
        public void Do_SaveVisit(bool isSpeedVisit)
        {
            totalVisits.value++;
            if (isSpeedVisit)
                totalSpeedVisits.value++;
        }
        /// <summary>
        /// Each call counts one storage and adds its amount to the manure total.
        /// </summary>
        public void Do_SaveEmptying(int amount)
        {
            totalStoragesEmptied.value++;
            totalManureEmptied.value += amount;
        }
        #endregion
        
        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);
            manureman = null;
        }

        protected override GameTime get_PreferredVisitTime() => GameTime.Random(6, 8);
        protected override GameTime get_LatestVisitTime() => new GameTime(15, 0);

        /// <summary>
        /// The time check runs first and returns early, so at most one popup is shown. Funds are
        /// then checked against the speed fee, whatever kind of visit is asked for.
        /// </summary>
        protected override bool get_CanVisitToday(bool showPopup)
        {
            bool belowLatestVisit = base.get_CanVisitToday(showPopup);
            if (!belowLatestVisit)
                return false;

            var financeManager = FinanceManager.Instance;

            bool hasEnoughMoney = financeManager.Get_HasEnoughMoney(speedRemovalCost);
            if (hasEnoughMoney)
                return true;

            if (showPopup)
            {
                LocString locString_NoMoney = new LocString("Localization", "[NOMONEY]");
                Window_Popup.Show(locString_NoMoney, false);
            }

            return false;
        }
        protected override void do_Visit(ScheduleData_Manure serviceData)
        {
            var buildingManager = BuildingManager.Instance;

            HashSet<Instance_ManureStorage> storageList = new HashSet<Instance_ManureStorage>();
            serviceData.Do_IterateIDs((id) =>
            {
                Instance_ManureStorage storage;
                if (buildingManager.Get_Instance(id, out storage))
                    storageList.Add(storage);
                else Debug.LogError(id.Get_IntValue());
            });

            // A new manureman is requested only when none exists or the current one is leaving, so
            // later entries on the same day become extra stops.
            if (manureman == null || manureman.IsLeaving)
            {
                Debug.Log("Creating manureman");
                manureman = CharacterManager.Instance.Get_Character<CharacterInstance_Manureman>(CharacterIdentity.Manureman, (character) =>
                {
                    character.Do_StartBehaviour();
                });
            }

            manureman.Do_AddStop(serviceData);
        }
    }
}
