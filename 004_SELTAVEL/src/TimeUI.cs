/*
 * Clock and time controls. The clock shows hours and minutes, the pause and start buttons swap as
 * time stops or runs, and end of day is enabled only while time runs; a calendar button toggles a
 * date popup. Awake wires the buttons, Start subscribes to TimeManager's pause and minute events
 * and syncs the display, and OnDestroy unsubscribes. Pausing from here takes a token from
 * TimeManager's pauseTokenKeeper, and the start button gives it back.
 */
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    public class TimeUI : Singleton<TimeUI>
    {
        // INSPECTOR =========================================================================

        [SerializeField] private TextMeshProUGUI    timeHourText        = null;
        [SerializeField] private TextMeshProUGUI    timeMinuteText      = null;
        [SerializeField] private TextMeshProUGUI    timeSeperatorText   = null;
        [SerializeField] private MH_Button          pauseTimeButton     = null;
        [SerializeField] private MH_Button          startTimeButton     = null;
        [SerializeField] private MH_Button          endDayButton        = null;

        [Space]
        [SerializeField] private MH_Button          calendarButton      = null;
        [SerializeField] private GameObject         datePopup           = null;
        [SerializeField] private LocalizationText   dateText            = null;

        // INTERNAL ==========================================================================

                        ActionToken                 pauseTimeToken      = null;

                        /// <summary>
                        /// The running blink coroutine, stopped before another one starts.
                        /// </summary>
                        Coroutine                   timeTextRoutine     = null;

        // UNITY METHODS =====================================================================

        protected override void Awake()
        {
            base.Awake();

            pauseTimeButton.onButtonPressed.AddListener(on_PauseTime);
            startTimeButton.onButtonPressed.AddListener(on_StartTime);
            endDayButton.onButtonPressed.AddListener(on_EndDay);

            calendarButton.onButtonPressed.AddListener(on_CalendarButton);
        }

        private void Start()
        {
            datePopup.SetActive(false);

            TimeManager.onTimePauseChange.AddListener(on_PauseChange);
            TimeManager.onNewMinuteStep.AddListener(Do_UpdateTime);
            Do_UpdateDate();
            // Syncs the buttons and the blink to the current pause state right away.
            on_PauseChange(Singleton<TimeManager>.Instance.IsTimePaused);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            TimeManager.onTimePauseChange.RemoveListener(on_PauseChange);
            TimeManager.onNewMinuteStep.RemoveListener(Do_UpdateTime);
        }

        // FUNCTIONS =========================================================================

        public void Do_UpdateTime()
        {
            timeHourText.text   = Singleton<TimeManager>.Instance.CurrentTime.Hour.ToString("00");
            // ToString("00") pads to two digits, so 7 shows as 07.
            timeMinuteText.text = Singleton<TimeManager>.Instance.CurrentTime.Minute.ToString("00");
        }

        public void Do_UpdateDate()
        {
            dateText.Do_SetText(Singleton<TimeManager>.Instance.CurrentDate.Get_Text());
            Do_UpdateTime();
        }

        // EVENT CALLBACKS ===================================================================

        // DateButton

        private void on_CalendarButton()
        {
            datePopup.SetActive(!datePopup.activeSelf);
        }

        // ON TIME PAUSED CHANGE

        private void on_PauseChange(bool isPaused)
        {
            // Only one of the two buttons is visible: start while paused, pause while running.
            startTimeButton.gameObject.SetActive(isPaused);
            pauseTimeButton.gameObject.SetActive(!isPaused);

            // The start button takes input only if this UI holds the pause token, so a pause held
            // elsewhere cannot be lifted here; ending the day is blocked while paused.
            startTimeButton.Do_SetInputEnabled(pauseTimeToken != null, true);
            endDayButton.Do_SetInputEnabled(!isPaused, true);

            if (timeTextRoutine != null)    Coroutines.StopCoroutine(timeTextRoutine);
            // Restarts the blink so its pattern matches the new state.
            timeTextRoutine = Coroutines.PlayCoroutine(routine_TimeText(isPaused));
        }

        private void on_PauseTime()
        {
            Singleton<TimeManager>.Instance.pauseTokenKeeper.Do_RefreshToken(ref pauseTimeToken);
            // Refreshes the buttons at once, now that the token is held.
            on_PauseChange(Singleton<TimeManager>.Instance.IsTimePaused);
        }

        private void on_StartTime()
        {
            ActionToken.Do_Return(ref pauseTimeToken);
            pauseTimeToken = null;
        }

        private void on_EndDay()
        {
            // Closes the date popup before the day ends.
            datePopup.SetActive(false);
            Singleton<TimeManager>.Instance.Do_EndDay();
        }

        // IE-ROUTINES =======================================================================

        #region TimeText - Routine

        System.Collections.IEnumerator routine_TimeText(bool numberBlink)
        {
            bool visible    = true;

            while(true)
            {
                // The non-short-circuit or keeps the digits on while time runs and makes them
                // blink with the separator while paused; the separator blinks once per second in
                // both states.
                timeHourText.gameObject.SetActive(!numberBlink | visible);
                timeMinuteText.gameObject.SetActive(!numberBlink | visible);
                timeSeperatorText.gameObject.SetActive(visible);

                yield return new WaitForSeconds(1f);
                visible = !visible;
            }
        }

        #endregion
    }
}
