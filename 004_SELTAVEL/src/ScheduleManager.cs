/*
 * Generic singleton base for a visiting service that keeps future visits sorted by day, saves them
 * along with its own fields, and turns the entry due today into a timed visit. Do_ScheduleVisit
 * adds an entry, or merges it into an existing entry for the same day. On_StartOfDay clears the
 * today flag, hands that day's entry to Do_VisitToday and drops it from the list. Do_VisitToday
 * checks the unlock and the latest allowed time, then queues do_Visit at the preferred time;
 * subclasses supply both times and what a visit does.
 */
using System.Collections.Generic;
using System.Linq;
using MH_UI;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public abstract class ScheduleManager<T, D> : Singleton<T>, IStartOfDay, IEndOfDay 
        where T : ScheduleManager<T, D>
        where D : ScheduleData<D>, new()
    {
        /// <summary>
        /// Do_ScheduleVisit keeps this list in ascending Day order, and On_StartOfDay stops at the
        /// first later day, so that order must hold.
        /// </summary>
        protected List<D> scheduledVisits = new List<D>();
        protected bool isVisitingToday = false;
        /// <summary>
        /// Do_VisitToday sets this, but On_StartOfDay resets only the flag, so it keeps the last
        /// visit's data until the next visit starts.
        /// </summary>
        protected D visitDataToday;

        public abstract string Get_DataKey();
        protected ScheduleManager() { }

        public virtual void Do_ReadData(SaveFile saveFile)
        {
            // This D is only created to ask for the data key, which is an instance method. The
            // list is read under that key, then this manager's own fields under Get_DataKey.
            D rawData = new D();
            string key = rawData.Get_DataKey();
            scheduledVisits = ReadWriteUtility.Do_ReadData<D>(key, saveFile).ToList();

            string dataKey = Get_DataKey();
            ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
        }
        public virtual void Do_WriteData(SaveFile saveFile)
        {
            ReadWriteUtility.Do_WriteData(scheduledVisits, saveFile);

            string dataKey = Get_DataKey();
            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
        }

        #region Query
        public bool Get_CanVisitToday() => get_HasBeenUnlocked() && get_CanVisitToday(false);
        public bool Get_IsVisitingToday() => isVisitingToday;
        public virtual bool Get_HasVisitScheduled(int day)
        {
            foreach (D serviceData in scheduledVisits)
            {
                if (serviceData.Day == day)
                    return true;
            }
            return false;
        }
        public virtual D Get_ScheduledVisit(int day)
        {
            foreach (D serviceData in scheduledVisits)
            {
                if (serviceData.Day == day)
                    return serviceData;
            }
            return default;
        }
        #endregion
        #region Commands
        public virtual bool Do_ScheduleVisit(D visit)
        {
            if (!get_HasBeenUnlocked())
                return false;
            // Only days strictly after the current day are accepted: on day 5, a visit for day 5
            // is logged and rejected.
            if (TimeManager.Instance.CurrentDay >= visit.Day)
            {
                Debug.LogError($"{TimeManager.Instance.CurrentDay} >= {visit.Day}");
                return false;
            }

            //If a service with this day exists, try to combine services
            foreach (D serviceData in scheduledVisits)
            {
                if (serviceData.Day == visit.Day)
                {
                    Debug.Log(Get_DataKey() + ": combining visit");
                    // The data type decides how to merge, and the incoming visit itself is not
                    // added to the list.
                    serviceData.Do_Combine(visit);
                    return true;
                }
            }

            //otherwise, schedule a new service
            Debug.Log(Get_DataKey() + ": scheduling new visit");
            scheduledVisits.Add(visit);
            // Sorting again after each add keeps the ascending order that On_StartOfDay relies on.
            scheduledVisits = scheduledVisits.OrderBy(d => d.Day).ToList();
            return true;
        }
        public virtual bool Do_CancelVisit(int day)
        {
            foreach (D serviceData in scheduledVisits)
            {
                if (serviceData.Day == day)
                {
                    // Returning right after Remove keeps the enumeration from going on over a
                    // changed list, so only the first match is removed.
                    scheduledVisits.Remove(serviceData);
                    return true;
                }
            }
            return false;
        }

        public virtual bool Do_VisitToday(D visit)
        {
            if (!get_HasBeenUnlocked())
                return false;
            if (!get_CanVisitToday(true))
                return false;

            isVisitingToday = true;
            visitDataToday = visit;

            GameTime preferredTime = get_PreferredVisitTime();
            Debug.Log(Get_DataKey() + ": visit at: " + preferredTime.Get_StringClockStyle());
            TimeManager.Instance.timedActionKeeper.Get_TimedAction(preferredTime, () =>
            {
                do_Visit(visit);
            });
            return true;
        }
        #endregion

        #region IStart/EndOfDay Handling
        public virtual void On_StartOfDay(int day)
        {
            isVisitingToday = false;

            // Entries with an earlier day are skipped and stay in the list, and the first later
            // day ends the search because the list is sorted.
            foreach (D scheduledVisit in scheduledVisits)
            {
                //no visits scheduled for today, abort
                if (scheduledVisit.Day > day)
                    return;

                //visit scheduled for today, go
                if (scheduledVisit.Day >= day)
                {
                    Do_VisitToday(scheduledVisit);
                    // The entry is removed even when Do_VisitToday declines, and the return right
                    // after stops the foreach from seeing the changed list.
                    scheduledVisits.Remove(scheduledVisit);
                    return;
                }
            }
        }
        public virtual void On_EndOfDay(int day) { }
        #endregion
        
        #region Handlers
        protected virtual bool get_HasBeenUnlocked() => true;
        protected virtual bool get_CanVisitToday(bool showPopup)
        {
            var time = TimeManager.Instance.CurrentTime;
            var latestVisitTime = get_LatestVisitTime();

            // A visit is allowed up to and including the latest visit time. After that, the popup
            // appears only when showPopup asks for it.
            if (time.Get_IsBeforeOrSame(latestVisitTime))
                return true;

            if (showPopup)
            {
                LocString locstring_toolate = new LocString("Localization_Events", "[SPEEDVISIT_TOOLATE]");
                Window_Popup.Show(locstring_toolate, false);
            }

            return false;
        }
        #endregion

        protected abstract GameTime get_PreferredVisitTime();
        protected abstract GameTime get_LatestVisitTime();
        protected abstract void do_Visit(D visit);
    }
}
