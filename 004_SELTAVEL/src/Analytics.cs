/*
 * Each public log method builds one event from a type, a description and named values and appends
 * it to a static in-memory list. Most of them also add the current game day. The events stay there
 * until Do_PushLogs hands them on or Do_ClearLogs drops them.
 */
using System;
using System.Collections.Generic;
using CustomNamespace;
using MHUtils.MHE;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Gathers the game's analytics events and hands them to EventStack on Do_PushLogs, which
    /// keeps them on disk and posts them to the analytics server. Events of a game session carry
    /// the game day they happened on.
    /// </summary>
    public static class Analytics
    {
        /// <summary>
        /// Static and shared by all callers; nothing here writes it to disk, so events that are not
        /// pushed are lost with the process.
        /// </summary>
        private static List<MHEvent> logs = new List<MHEvent>();

        public static int LogCount => logs.Count;

        /// <summary>
        /// Hands every gathered event to EventStack, in the order they were logged.
        /// </summary>
        public static void Do_PushLogs()
        {
            foreach (MHEvent log in logs)
            {
                EventStack.Do_AddEvent(log);
            }
            // Cleared after the loop, not inside it, because changing a List during foreach over
            // it throws.
            logs.Clear();
        }

        /// <summary>
        /// Drops the gathered events that were not pushed yet.
        /// </summary>
        public static void Do_ClearLogs()
        {
            logs.Clear();
        }

        public static void Do_LogLoggedIn()
        {
            // Login and news events (see also 843) carry no day value, unlike the game-play events
            // below.
            do_Log("logged_in", "Player logged in");
        }

        public static void Do_LogGameSessionStart(DateTime startTime, GameMode gameMode)
        {
            // The "o" round-trip format keeps fractional seconds and the kind or offset of the
            // time, whatever the culture. The game mode enum becomes its name through
            // Convert.ToString.
            do_Log("session_start", "Game session started",
                new EventValue("start_time", startTime.ToString("o")),
                new EventValue("game_mode", gameMode));
        }

        public static void Do_LogGameSessionEnd(TimeSpan duration, GameMode gameMode)
        {
            // The cast truncates, so a session of 90.9 seconds is logged as 90.
            do_Log("session_end", "Game session ended",
                new EventValue("duration_seconds", (int)duration.TotalSeconds),
                new EventValue("game_mode", gameMode));
        }

        public static void Do_LogStartOfDay()
        {
            do_Log("start_of_day", "Day started", get_DayValue());
        }

        public static void Do_LogEndOfDay()
        {
            do_Log("end_of_day", "Day ended", get_DayValue());
        }

        public static void Do_LogNewBuilding(string typeID)
        {
            do_Log("building_new", "Building placed", get_DayValue(), new EventValue("type", typeID));
        }

        public static void Do_LogUpgradeBuilding(string fromTypeID, string toTypeID)
        {
            do_Log("building_upgrade", "Building upgraded", get_DayValue(),
                new EventValue("from", fromTypeID), new EventValue("to", toTypeID));
        }

        public static void Do_LogDestroyBuilding(string typeID)
        {
            do_Log("building_destroy", "Building destroyed", get_DayValue(), new EventValue("type", typeID));
        }

        public static void Do_LogTilesChanged(int tilesDestroyed, int tilesCreated, int cost)
        {
            do_Log("tiles_changed", "Tiles changed", get_DayValue(),
                new EventValue("destroyed", tilesDestroyed), new EventValue("created", tilesCreated), new EventValue("cost", cost));
        }

        public static void Do_LogHorseSold(int sellAmount, int stabledSinceDay, int rideProductivity)
        {
            do_Log("horse_sold", "Horse sold", get_DayValue(),
                new EventValue("amount", sellAmount), new EventValue("stabled_since_day", stabledSinceDay),
                new EventValue("ride_productivity", rideProductivity));
        }

        public static void Do_LogMortgagePayment(int payment, int interest, int toRepay)
        {
            do_Log("mortgage_payment", "Mortgage payment", get_DayValue(),
                new EventValue("payment", payment), new EventValue("interest", interest), new EventValue("to_repay", toRepay));
        }

        public static void Do_LogMortgagePaidOff(int amountTotal)
        {
            do_Log("mortgage_paid_off", "Mortgage paid off", get_DayValue(), new EventValue("amount", amountTotal));
        }

        public static void Do_LogPayWages(int amount, int employeeCount)
        {
            do_Log("pay_wages", "Wages paid", get_DayValue(),
                new EventValue("amount", amount), new EventValue("employees", employeeCount));
        }

        public static void Do_LogPayEnergyCosts(int amount)
        {
            do_Log("pay_energy", "Energy costs paid", get_DayValue(), new EventValue("amount", amount));
        }

        public static void Do_LogPayInsuranceCosts(int amount)
        {
            do_Log("pay_insurance", "Insurance costs paid", get_DayValue(), new EventValue("amount", amount));
        }

        public static void Do_LogQuestFinished(Quest quest)
        {
            // quest must not be null; its identifier is read directly.
            do_Log("quest_finished", "Quest finished", get_DayValue(), new EventValue("quest", quest.identifier));
        }

        public static void Do_LogReceivedExperience(int experience, bool isLevelUp)
        {
            // EventValue converts the bool with Convert.ToString, so the value is "True" or
            // "False".
            do_Log("experience", "Experience received", get_DayValue(),
                new EventValue("experience", experience), new EventValue("level_up", isLevelUp));
        }

        public static void Do_LogNewsOpened(string identifier)
        {
            do_Log("news_opened", "News opened", new EventValue("news", identifier));
        }

        private static void do_Log(string type, string description, params EventValue[] values)
        {
            // Values is the params array itself. A call with no values stores an empty array, not
            // null.
            logs.Add(new MHEvent()
            {
                Type = type,
                Description = description,
                Values = values
            });
        }

        /// <summary>
        /// The current game day, or -1 outside a game session.
        /// </summary>
        private static EventValue get_DayValue()
        {
            // The day is converted with the invariant culture, so outside a session the value is
            // the string "-1". TimeManager is looked up only when isInGame is true, because the
            // conditional evaluates one branch.
            return new EventValue("day", GameSession.isInGame ? MHUtils.Singleton<TimeManager>.Instance.CurrentDay : -1);
        }
    }
}
