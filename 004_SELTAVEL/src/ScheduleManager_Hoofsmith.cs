/*
 * Hoofsmith visits: the class prices a visit by horse count, reports which horses a day's entry
 * holds and keeps saved visit and horse counts. Each due entry's horses go to one hoofsmith reused
 * within the day, who finishes its queue at end of day.
 */
using System;
using System.Collections.Generic;
using MH_UI;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ScheduleManager_Hoofsmith : ScheduleManager<ScheduleManager_Hoofsmith, ScheduleData_Hoofsmith>
    {
        private const float costPerVisit = 50;
        private const float costPerHorse = 12.5f;

        private SavableInt totalVisits = new SavableInt("stats_visits");
        private SavableInt totalHorsesHandled = new SavableInt("stats_horses");

        private CharacterInstance_Hoofsmith hoofsmith;

        public int TotalVisits => totalVisits.value;
        public int TotalHorsesHandled => totalHorsesHandled.value;

        public override string Get_DataKey() => "schedulemanager_hoofsmith";

        /// <summary>
        /// Zero horses cost nothing; otherwise the price is 50 plus 12.5 per horse, rounded up, so
        /// 3 horses give 87.5, charged as 88, and 4 horses give exactly 100.
        /// </summary>
        public static int Get_CostForVisit(int horseCount)
        {
            if (horseCount == 0)
                return 0;

            return Mathf.CeilToInt(costPerVisit + costPerHorse * horseCount);
        }

        public IEnumerable<ID> Get_HorsesToVisit(int day)
        {
            foreach (var visit in scheduledVisits)
            {
                if (visit.Day == day)
                    return visit.Get_HorseIDs();
            }
            // Returns null when no entry has that day.
            return null;
        }

        public void Do_LogVisit() => totalVisits.value++;
        public void Do_LogHorse() => totalHorsesHandled.value++;

        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);
            if (hoofsmith != null)
            {
                hoofsmith.Do_FinishQueue();
                hoofsmith = null;
            }
        }

        /// <summary>
        /// The latest and preferred times are separate draws from GameTime.Random(6, 7).
        /// </summary>
        protected override GameTime get_LatestVisitTime() => get_PreferredVisitTime();
        protected override GameTime get_PreferredVisitTime() => GameTime.Random(6, 7);
        protected override void do_Visit(ScheduleData_Hoofsmith visit)
        {
            // A new hoofsmith is requested only when none exists or the current one is leaving.
            if (hoofsmith == null || hoofsmith.IsLeaving)
            {
                hoofsmith = CharacterManager.Instance.Get_Character<CharacterInstance_Hoofsmith>(CharacterIdentity.Hoofsmith, (character) =>
                {
                    character.Do_StartBehaviour();
                });
            }

            hoofsmith.Do_SetHorses(visit.Get_HorseIDs());
        }
    }
}
