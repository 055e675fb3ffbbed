/*
 * Grandma visits: the class keeps saved counts of visits and bailouts, pays 20000 as grandma
 * income on each bailout, and gives each due visit's reason to one grandma character reused within
 * the day.
 */
using System;
using MH_UI;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ScheduleManager_Grandma : ScheduleManager<ScheduleManager_Grandma, ScheduleData_Grandma>
    {
        private const int bailoutNumber = 20000;

        private SavableInt totalVisits = new SavableInt("stats_visits");
        private SavableInt totalBailouts = new SavableInt("stats_bailouts");

        private CharacterInstance_Grandma grandma;

        public int TotalVisits => totalVisits.value;
        public int TotalBailouts => totalBailouts.value;

        public override string Get_DataKey() => "schedulemanager_grandma";
        
        public void Do_LogVisit() => totalVisits.value++;
        public void Do_Bailout()
        {
            totalBailouts.value++;
            FinanceManager.Instance.Do_AddMoney(bailoutNumber, FinancialHistoryType.Inc_Grandma);
        }
        
        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);
            grandma = null;
        }

        /// <summary>
        /// This calls the random preferred time again, so the deadline and the queued time are
        /// separate draws from GameTime.Random(6, 7).
        /// </summary>
        protected override GameTime get_LatestVisitTime() => get_PreferredVisitTime();
        protected override GameTime get_PreferredVisitTime() => GameTime.Random(6, 7);
        protected override void do_Visit(ScheduleData_Grandma visit)
        {
            // A new grandma is spawned only when none exists or the current one is leaving.
            if (grandma == null || grandma.IsLeaving)
            {
                grandma = CharacterManager.Instance.Get_Character<CharacterInstance_Grandma>(CharacterIdentity.Grandma, (character) =>
                {
                    character.Do_StartBehaviour();
                });
            }

            grandma.Do_SetVisitReason(visit.VisitReason);
        }
    }
}
