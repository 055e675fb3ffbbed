/*
 * Two hold buttons set TimeManager's time multiplier to 2 or 5 while held, and to 1 on release.
 * Do_ShowButtons takes an input-disable token and Do_HideButtons returns it. When time pauses, the
 * multiplier is reset and the buttons are hidden.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class FastForwardButtons : MonoBehaviour
    {
        [SerializeField]
        private HoldButton timesTwoButton;
        [SerializeField]
        private HoldButton timesFiveButton;

        private void Awake()
        {
            timesTwoButton.onStartHolding.AddListener(on_TimesTwo);
            timesTwoButton.onStopHolding.AddListener(on_StopHolding);
            timesFiveButton.onStartHolding.AddListener(on_TimesFive);
            timesFiveButton.onStopHolding.AddListener(on_StopHolding);
        }

        private void Start()
        {
            TimeManager.onTimePauseChange.AddListener(on_PauseState);
        }

        /// <summary>
        /// Only flips the active state; it does not take or return the input token.
        /// </summary>
        public void Do_ToggleActive()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }

        public void Do_ShowButtons()
        {
            gameObject.SetActive(true);
            // Input stays disabled through disableInputToken while the buttons are shown.
            Singleton<InputManager>.Instance.disableTokenKeeper.Do_RefreshToken(ref disableInputToken);
        }

        public void Do_HideButtons()
        {
            gameObject.SetActive(false);
            ActionToken.Do_Return(ref disableInputToken);
        }

        private ActionToken disableInputToken;

        private void on_TimesTwo()
        {
            Singleton<TimeManager>.Instance.Do_SetTimeMultiplier(2);
        }

        private void on_TimesFive()
        {
            Singleton<TimeManager>.Instance.Do_SetTimeMultiplier(5);
        }

        private void on_StopHolding()
        {
            Singleton<TimeManager>.Instance.Do_SetTimeMultiplier(1);
        }

        /// <summary>
        /// Unpausing does nothing; pausing resets the speed to 1 and hides the buttons, which also
        /// returns the token.
        /// </summary>
        private void on_PauseState(bool isPaused)
        {
            if(!isPaused)
            {
                return;
            }

            on_StopHolding();
            Do_HideButtons();
        }
    }
}
