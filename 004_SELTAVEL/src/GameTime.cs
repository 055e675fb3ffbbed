using System;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A time of day, or a span of time, counted in 10-minute steps from 0:00. Hour 13 with
    /// MinuteStep 3 is 13:30. A span uses the same count, so 8 steps is 1 hour 20 minutes.
    /// </summary>
    [Serializable]
    public class GameTime : IComparable<GameTime>
    {
        [SerializeField] private int minuteSteps;
        [SerializeField] private bool isNull;

        public int Hour => Mathf.FloorToInt(minuteSteps / (float)TimeManager.minuteStepsPerHour);
        public int MinuteStep => minuteSteps - Hour * TimeManager.minuteStepsPerHour;
        public int Minute => MinuteStep * TimeManager.minutesPerStep;

        /// <summary>
        /// A new copy on every read, so callers can change the value they get.
        /// </summary>
        public static GameTime DayStartTime => new GameTime(TimeManager.dayStartHour, 0);
        public static GameTime DayEndTime => new GameTime(TimeManager.dayEndHour, 0);
        /// <summary>
        /// Marks an unset time; Get_IsNull is true and it sorts before every other time.
        /// </summary>
        public static GameTime Null => new GameTime() { isNull = true };

        public GameTime()
        {
        }

        public GameTime(int minuteSteps)
        {
            this.minuteSteps = minuteSteps;
        }

        public GameTime(int hour, int minuteStep)
        {
            minuteSteps = hour * TimeManager.minuteStepsPerHour + minuteStep;
        }

        public GameTime(GameTime time)
        {
            minuteSteps = time.minuteSteps;
            isNull = time.isNull;
        }

        /// <summary>
        /// A random time from fromHour:00 up to the last step before toHour:00.
        /// </summary>
        public static GameTime Random(int fromHour, int toHour)
        {
            return new GameTime(UnityEngine.Random.Range(fromHour, toHour), TimeManager.Get_RandomMinuteStep(true));
        }

        /// <summary>
        /// The current game time plus the given number of 10-minute steps.
        /// </summary>
        public static GameTime FromNow(int minuteSteps)
        {
            GameTime now = MHUtils.Singleton<TimeManager>.Instance.CurrentTime;
            return new GameTime(now.minuteSteps + minuteSteps);
        }

        public void Do_IncreaseMinuteStep()
        {
            minuteSteps++;
        }

        public void Do_AddMinuteSteps(int minuteSteps)
        {
            this.minuteSteps += minuteSteps;
        }

        public bool Get_IsNull()
        {
            return isNull;
        }

        public bool Get_IsZeroOrNegative()
        {
            return minuteSteps <= 0;
        }

        public int Get_TotalMinuteSteps()
        {
            return minuteSteps;
        }

        /// <summary>
        /// The span from this time to the given one; negative when the given time is earlier.
        /// </summary>
        public GameTime Get_TimeSpan(GameTime to)
        {
            return new GameTime(to.minuteSteps - minuteSteps);
        }

        public bool Get_IsAfterOrSame(GameTime other)
        {
            return CompareTo(other) >= 0;
        }

        public bool Get_IsBeforeOrSame(GameTime other)
        {
            return CompareTo(other) <= 0;
        }

        public bool Get_IsAfter(GameTime other)
        {
            return CompareTo(other) > 0;
        }

        public bool Get_IsBefore(GameTime other)
        {
            return CompareTo(other) < 0;
        }

        public int CompareTo(GameTime other)
        {
            if (other == null)
                return 1;
            if (isNull || other.isNull)
                return isNull.CompareTo(other.isNull) * -1;
            return minuteSteps.CompareTo(other.minuteSteps);
        }

        /// <summary>
        /// "13:30".
        /// </summary>
        public string Get_StringClockStyle()
        {
            return $"{Hour:00}:{Minute:00}";
        }

        /// <summary>
        /// "1u 20m" for a span of 8 steps, "20m" under an hour; a negative span shows as 0m.
        /// </summary>
        public string Get_StringTimeSpanStyle()
        {
            if (minuteSteps <= 0)
                return "0m";
            if (Hour == 0)
                return $"{Minute}m";
            return Minute == 0 ? $"{Hour}u" : $"{Hour}u {Minute}m";
        }

        public override string ToString()
        {
            return isNull ? "--:--" : Get_StringClockStyle();
        }
    }
}
