/*
 * Runs the game clock in ten-minute steps from 06:00 to 20:00. A coroutine advances one step every
 * 1.5 seconds scaled by TimeMultiplier, moves the sun every frame and raises the static minute and
 * hour events. On reaching hour 20 it stops and shows the end-of-day screen, which is handed the
 * restart of the routine. Pausing goes through a token keeper, the wait coroutines poll
 * CurrentTime each frame, and only the day counter is written to save data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MHUtils;
using UnityEngine.Events;
using System;

namespace SELTAVEL
{
    public class TimeManager : Singleton<TimeManager>
    {
        public static UnityEvent<bool> onTimePauseChange { get; private set; } = new UnityEvent<bool>();
        public static UnityEvent onTimeMultiplierChange { get; private set; } = new UnityEvent();
        public const string dataKey = "timemanager";

        public static UnityEvent onNewMinuteStep { get; private set; } = new UnityEvent();
        public static UnityEvent onNewHourStep { get; private set; } = new UnityEvent();
        public static UnityEvent<int> onStartOfDay { get; private set; } = new UnityEvent<int>();
        public static UnityEvent<int> onEndOfDay { get; private set; } = new UnityEvent<int>();

        [SerializeField] private Sun sun;
        [SerializeField] private EndOfDayScreen endOfDayScreen;

        private Coroutine dayRoutine = null;
        public const int dayStartHour = 6;
        public const int dayEndHour = 20;
        public const int minutesInHour = 60;
        public const int trueHoursInDay = 24;
        public const int gameHoursInDay = dayEndHour - dayStartHour;
        public const int gameHoursInNight = 10;

        public const int minutesPerStep = 10;

        /// <summary>
        /// With 10-minute steps this gives 6 steps per hour, 84 per 14-hour game day, 144 per 24
        /// hours and 60 per night; at multiplier 1 a game day lasts 84 × 1.5 = 126 seconds.
        /// </summary>
        public const int minuteStepsPerHour = minutesInHour / minutesPerStep;
        public const int minuteStepsPerGameDay = gameHoursInDay * minuteStepsPerHour;
        public const int minuteStepsPerDay = trueHoursInDay * minuteStepsPerHour;
        public const int minuteStepsPerNight = gameHoursInNight * minuteStepsPerHour;

        public const float secondsPerMinutesStep = 1.5f;

        public ActionTokenKeeper pauseTokenKeeper { get; private set; }
        public TimedActionTokenKeeper timedActionKeeper { get; private set; }

        public GameTime CurrentTime { get; private set; } = new GameTime();

        private SavableInt currentDay = new SavableInt("day");

        public bool IsTimePaused { get; private set; }
        /// <summary>
        /// Has no initializer, so it is 0 until Do_SetTimeMultiplier or Do_EndDay sets it, and the
        /// day routine's timer does not advance while it is 0.
        /// </summary>
        public float TimeMultiplier { get; private set; }

        public GameDate CurrentDate => new GameDate(currentDay.value);
        public int CurrentDay => currentDay.value;

        private bool isInfiniteDay;

        protected override void Awake()
        {
            base.Awake();
            pauseTokenKeeper = new ActionTokenKeeper(do_SetTimePaused);
            timedActionKeeper = new TimedActionTokenKeeper();
            do_StartDayRoutine();
        }

        public static float StaticTimeMultiplier
        {
            get
            {
                // Returns 1 when there is no instance and 0 while paused, so timers scaled by it
                // run at normal speed without a manager and freeze during a pause.
                if (Instance == null)
                    return 1;
                if (Instance.IsTimePaused)
                    return 0;
                return Instance.TimeMultiplier;
            }
        }

        public static int Get_RandomHour()
        {
            // The int overload excludes its maximum, so this yields hours 6 to 19.
            return UnityEngine.Random.Range(dayStartHour, dayEndHour);
        }

        public static int Get_RandomMinuteStep(bool canBeZero)
        {
            // Yields step 0 to 5, or 1 to 5 when zero is excluded; Get_RandomMinute scales this to
            // 0 to 50 or 10 to 50 minutes.
            return UnityEngine.Random.Range(canBeZero ? 0 : 1, minuteStepsPerHour);
        }
        public static int Get_RandomMinute(bool canbeZero)
        {
            return Get_RandomMinuteStep(canbeZero) * minutesPerStep;
        }

        public bool Get_MinuteStepsLeft(int minuteSteps)
        {
            // The comparison is strictly greater, so having exactly minuteSteps steps left before
            // the day end returns false.
            return CurrentTime.Get_TimeSpan(GameTime.DayEndTime).Get_TotalMinuteSteps() > minuteSteps;
        }

        public float Get_DayProgress()
        {
            return get_DayProgress(0f);
        }

        /// <summary>
        /// Loads the stored fields when the save has this key, then always resets the clock to the
        /// day start; with an infinite day it also stops the day routine and fixes the time and the
        /// sun at midday.
        /// </summary>
        public void Do_ReadData(SaveFile saveFile, bool infiniteDay)
        {
            // Store data if it exists
            if (saveFile.Get_FirstSaveData(TimeManager.dataKey, out SaveFileData data))
                ReadWriteUtility.Do_ReadData(this, data);
            // Set the time
            CurrentTime = GameTime.DayStartTime;
            isInfiniteDay = infiniteDay;
            if (!infiniteDay)
                return;
            // We are doing an infinite day so we need to set the fixed time
            do_StopDayRoutine();
            // Lerp(6, 20, 0.5) is 13, so the clock shows 13:00, the time whose day progress is the
            // 0.5 given to the sun.
            CurrentTime = new GameTime(Mathf.RoundToInt(Mathf.Lerp(dayStartHour, dayEndHour, 0.5f)), 0);
            do_SetDayProgress(0.5f);
        }

        public void Do_WriteData(SaveFile saveFile)
        {
            SaveFileData data = new SaveFileData(dataKey);
            currentDay.Do_Save(data);
            saveFile.Do_AddData(data);
        }

        /// <summary>
        /// Only the counter changes here; Do_EndDay shows the next date but does not call this.
        /// </summary>
        public void Do_SetToNextDay()
        {
            currentDay.value++;
        }

        public void Do_SetTimeMultiplier(float multiplier)
        {
            TimeMultiplier = multiplier;
            onTimeMultiplierChange?.Invoke();
        }

        public void Do_SetFixedTime(float dayProgress)
        {
            if (dayRoutine != null)
                StopCoroutine(dayRoutine);
            do_SetDayProgress(dayProgress);
        }

        public void Do_EndDay()
        {
            TimeMultiplier = 1;
            onTimeMultiplierChange?.Invoke();

            if (dayRoutine != null)
                StopCoroutine(dayRoutine);

            // Two separate instances, so Do_AddDay on afterDate leaves the date of the day being
            // ended unchanged.
            GameDate beforeDate = new GameDate(CurrentDate);
            GameDate afterDate = new GameDate(CurrentDate);
            afterDate.Do_AddDay();
            endOfDayScreen.Do_ShowScreen(beforeDate, afterDate, do_StartDayRoutine);
        }

        private float get_DayProgress(float minuteStepProgress)
        {
            // Hours elapsed since 6:00 plus the fraction of the current hour, divided by 14. At
            // 13:00 this is (7 + 0/6) / 14 = 0.5, and at 6:30, halfway to the next step, it is (0
            // + 3.5/6) / 14 ≈ 0.042.
            return ((CurrentTime.Hour - dayStartHour) + (CurrentTime.MinuteStep + minuteStepProgress) / minuteStepsPerHour) / gameHoursInDay;
        }

        private void do_SetTimePaused(bool isPaused)
        {
            IsTimePaused = isPaused;
            onTimePauseChange?.Invoke(isPaused);
        }

        private void do_SetDayProgress(float dayProgress)
        {
            sun.Do_SetDayProgress(dayProgress);
        }

        private void do_AddMinuteStep()
        {
            CurrentTime.Do_IncreaseMinuteStep();
            onNewMinuteStep?.Invoke();

            if (CurrentTime.MinuteStep == 0)
                onNewHourStep?.Invoke();

            // The end-of-day check comes before the timed triggers, so triggers are not checked on
            // the step that reaches hour 20.
            if (CurrentTime.Hour >= dayEndHour)
            {
                Do_EndDay();
                return;
            }

            timedActionKeeper.Do_CheckTriggers(CurrentTime);
        }

        public void Do_SetStartTime()
        {
            CurrentTime = GameTime.DayStartTime;
        }

        private void do_StartDayRoutine()
        {
            do_StopDayRoutine();
            dayRoutine = StartCoroutine(routine_Day());
        }

        private void do_StopDayRoutine()
        {
            if (dayRoutine != null)
                StopCoroutine(dayRoutine);
        }

        private IEnumerator routine_Day()
        {
            while (true)
            {
                float timer = 0;
                while (timer < secondsPerMinutesStep)
                {
                    // The sun is updated every frame with the fraction of the current step, so it
                    // moves smoothly between steps, while the timer stays frozen during a pause.
                    do_SetDayProgress(get_DayProgress(timer / secondsPerMinutesStep));
                    if (!IsTimePaused)
                        timer += Time.deltaTime * TimeMultiplier;
                    yield return null;
                }
                do_AddMinuteStep();
                yield return null;
            }
        }

        public IEnumerator Routine_InvokeAction(float time, params Action[] onComplete)
        {
            // Counts scaled seconds using StaticTimeMultiplier, so the wait stops during a pause
            // and stretches or shrinks with the multiplier.
            for (float timer = 0; timer < time; timer += Time.deltaTime * StaticTimeMultiplier)
                yield return null;

            if (onComplete == null)
                yield break;

            foreach (var item in onComplete)
            {
                item?.Invoke();
            }
        }

        public IEnumerator Routine_WaitSteps(int minuteStepsToWait, Action onComplete)
        {
            // Rejects zero or negative waits, and any target at or past the day end, since the
            // clock ends the day at that time.
            if (minuteStepsToWait <= 0)
            {
                Debug.LogError("Invalid minuteStepsToWait: " + minuteStepsToWait);
                yield break;
            }

            GameTime targetTime = new GameTime(CurrentTime.Hour, CurrentTime.MinuteStep);
            for (int i = 0; i < minuteStepsToWait; i++)
                targetTime.Do_IncreaseMinuteStep();

            if (targetTime.Get_IsAfterOrSame(GameTime.DayEndTime))
            {
                Debug.LogError("Target time is after end of day: " + targetTime.Get_StringClockStyle());
                yield break;
            }

            do
            {
                yield return null;
            }
            while (IsTimePaused || !targetTime.Get_IsBeforeOrSame(CurrentTime));

            onComplete?.Invoke();
        }

        public IEnumerator Routine_WaitUntill(GameTime time, Action onComplete)
        {
            // A time already reached completes on the coroutine's first step without waiting a
            // frame.
            if (CurrentTime.Get_IsAfterOrSame(time))
            {
                onComplete?.Invoke();
                yield break;
            }

            do
            {
                yield return null;
            }
            while (IsTimePaused || !CurrentTime.Get_IsAfterOrSame(time));
            onComplete?.Invoke();
        }

        public IEnumerator Routine_WaitSteps(int minuteStepsToWait, Action<float> lerpCallback, Action onComplete)
        {
            int stepsWaited = 0;
            int lastMinuteStep = CurrentTime.MinuteStep;

            lerpCallback?.Invoke(0f);
            // Raising the count by one makes the callback wait for one more step change than
            // requested: with 2 it reports 0, 1/3 and 2/3, breaks on the third change and then
            // reports 1.
            minuteStepsToWait++;
            while (true)
            {
                yield return null;

                // Only a change of MinuteStep counts, so a wrap from 5 to 0 across an hour still
                // counts as one step.
                if (lastMinuteStep == CurrentTime.MinuteStep)
                    continue;

                lastMinuteStep = CurrentTime.MinuteStep;
                stepsWaited++;
                if (stepsWaited == minuteStepsToWait)
                    break;
                lerpCallback?.Invoke((float)stepsWaited / minuteStepsToWait);
            }
            lerpCallback?.Invoke(1f);
            onComplete?.Invoke();
        }
    }
}
