/*
 * Doctor visits for deworming or dentist care. The class prices a visit, reports which care and
 * which horses a day's entry holds, and keeps saved visit and horse counts. Each due entry goes to
 * one doctor character reused within the day, and at end of day the doctor finishes its queue
 * before the reference is dropped.
 */
using System;
using System.Collections.Generic;
using MH_UI;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class ScheduleManager_Doctor : ScheduleManager<ScheduleManager_Doctor, ScheduleData_Doctor>
    {
        private const float costPerVisit = 100;

        private const float costPerHorse_Deworming = 10;
        private const float costPerHorse_Dentist = 20;

        private SavableInt totalVisits = new SavableInt("stats_visits");
        private SavableInt totalHorsesHandled_Deworming = new SavableInt("stats_horses_deworming");
        private SavableInt totalHorsesHandled_Dentist = new SavableInt("stats_horses_dentist");

        private CharacterInstance_Doctor doctor;

        public int TotalVisits => totalVisits.value;
        public int TotalHorsesHandledDeworming => totalHorsesHandled_Deworming.value;
        public int TotalHorsesHandledDentist => totalHorsesHandled_Dentist.value;

        public override string Get_DataKey() => "schedulemanager_doctor";

        /// <summary>
        /// Unknown care types log an error and return int.MaxValue, and zero horses cost nothing.
        /// Otherwise the price is 100 plus the per-horse rate, rounded up: deworming 3 horses gives
        /// 100 + 3 × 10 = 130, and dentist care for 3 horses gives 160.
        /// </summary>
        public static int Get_CostForVisit(HorseCareType horseCareType, int horseCount)
        {
            if (horseCareType != HorseCareType.Deworming && horseCareType != HorseCareType.Dentist)
            {
                Debug.LogError("Invalid caretype for doctor: " + horseCareType.ToString());
                return int.MaxValue;
            }

            if (horseCount == 0)
                return 0;

            float costPerHorse = horseCareType == HorseCareType.Deworming ? costPerHorse_Deworming : costPerHorse_Dentist;

            return Mathf.CeilToInt(costPerVisit + costPerHorse * horseCount);
        }
        
        public HorseCareType Get_VisitType(int day)
        {
            foreach (var visit in scheduledVisits)
            {
                if (visit.Day == day)
                    return visit.Get_CareType();
            }
            // When no entry has that day, this returns HorseCareType.NONE and Get_HorsesToVisit
            // returns null.
            return HorseCareType.NONE;
        }
        public IEnumerable<ID> Get_HorsesToVisit(int day)
        {
            foreach (var visit in scheduledVisits)
            {
                if (visit.Day == day)
                    return visit.Get_HorseIDs();
            }
            return null;
        }

        public void Do_LogVisit() => totalVisits.value++;
        public void Do_LogHorse(HorseCareType careType)
        {
            if (careType == HorseCareType.Deworming)
                totalHorsesHandled_Deworming.value++;
            else if (careType == HorseCareType.Dentist)
                totalHorsesHandled_Dentist.value++;
        }

        public override void On_EndOfDay(int day)
        {
            base.On_EndOfDay(day);
            if (doctor != null)
            {
                doctor.Do_FinishQueue();
                doctor = null;
            }
        }

        /// <summary>
        /// Each call draws a new value from GameTime.Random(6, 7), so the deadline checked in
        /// get_CanVisitToday and the time the visit is queued for are separate draws.
        /// </summary>
        protected override GameTime get_LatestVisitTime() => get_PreferredVisitTime();
        protected override GameTime get_PreferredVisitTime() => GameTime.Random(6, 7);
        protected override void do_Visit(ScheduleData_Doctor visit)
        {
            // A new doctor is requested only when none exists or the current one is leaving, so
            // later entries reuse the same character.
            if (doctor == null || doctor.IsLeaving)
            {
                doctor = CharacterManager.Instance.Get_Character<CharacterInstance_Doctor>(CharacterIdentity.Doctor, (character) =>
                {
                    character.Do_StartBehaviour();
                });
            }

            doctor.Do_SetHorses(visit.Get_CareType(), visit.Get_HorseIDs());
        }
    }
}
