using System;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A game day shown as a date. The game year has 4 months of 28 days, one month per season
    /// (0 spring, 1 summer, 2 autumn, 3 winter), and a week of 7 days. Day, month and year count
    /// from 0, so day 0 is the first day of spring of year 0.
    /// </summary>
    [Serializable]
    public class GameDate
    {
        public const int daysInWeek = 7;
        public const int daysInMonth = 28;
        public const int monthsInYear = 4;
        public const int daysInYear = daysInMonth * monthsInYear;

        [SerializeField] private int totalDays;

        public int TotalDays => totalDays;

        public int day => Get_DayOfMonth();
        public int month => (totalDays / daysInMonth) % monthsInYear;
        public int year => totalDays / daysInYear;

        /// <summary>
        /// Day -1: before the first day, as given for a date that was never saved.
        /// </summary>
        public static GameDate Null => new GameDate(-1);

        public GameDate(int totalDays)
        {
            this.totalDays = totalDays;
        }

        public GameDate(GameDate date)
        {
            totalDays = date.totalDays;
        }

        public void Do_AddDay()
        {
            totalDays++;
        }

        public int Get_TotalDays()
        {
            return totalDays;
        }

        public bool Get_IsNull()
        {
            return totalDays < 0;
        }

        public int Get_DayOfWeek()
        {
            return totalDays % daysInWeek;
        }

        public int Get_DayOfMonth()
        {
            return totalDays % daysInMonth;
        }

        /// <summary>
        /// The date in the player's language, for example "3 Lente, jaar 1": day and year counted
        /// from 1 and the month named by its season.
        /// </summary>
        public LocString Get_Text()
        {
            if (Get_IsNull())
                return LocString.SKIP("-");
            return new LocString("Localization", "[DATE]", (day + 1).ToString(), get_MonthName(), (year + 1).ToString());
        }

        public string Get_String()
        {
            return Get_Text().Get_String();
        }

        private string get_MonthName()
        {
            return new LocString("Localization", $"[MONTH_{month}]").Get_String();
        }
    }
}
