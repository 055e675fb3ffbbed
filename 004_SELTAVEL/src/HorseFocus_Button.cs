/*
 * Drives one care-action button for the focused horse. It reads the horse's timer state for its
 * care type to set the button color, whether it can be pressed, and the time-left text. It
 * refreshes when focus is set, on each minute step, and after a care press that succeeds.
 */
using UnityEngine;
using TMPro;
using MHUtils;

namespace SELTAVEL
{
    public class HorseFocus_Button : MonoBehaviour
    {
        [SerializeField] HorseCareType type;
        [SerializeField] MH_Button button;
        [SerializeField] TextMeshProUGUI timeLeftText;

        /// <summary>
        /// Indexed by (int)HorseCarePhase, so it needs an entry for each phase value.
        /// </summary>
        [SerializeField] Color[] phaseColors;
        
        Instance_Horse horseInstance;
        HorseData_Stabled horseData;
        HorseCarePhase carePhase;

        void Awake()
        {
            button.onButtonPressed.AddListener(on_ButtonPressed);
        }

        // Update On Call
        public void Do_SetButton(Instance_Horse horseInstance)
        {
            this.horseInstance = horseInstance;
            horseData = horseInstance.Get_HorseData();
            do_SetButton(true);
        }
        public void On_MinuteStep()
        {
            // Ignores minute steps until Do_SetButton has given it a horse.
            if (horseInstance == null)
                return;

            do_SetButton();
        }

        void do_SetButton(bool force = false)
        {
            // Determine Phase
            horseData.Get_TimerState(type, out HorseCarePhase phase, out GameTime timeSpan);
            do_SetPhase(phase, force);

            // TimeLeft
            do_SetTimer(phase, timeSpan);
        }

        void do_SetPhase(HorseCarePhase phase, bool force = false)
        {
            // Skips when the phase is unchanged unless forced; Do_SetButton forces it because
            // carePhase may still hold the previous horse's phase.
            if (!force && phase == carePhase)
                return;

            carePhase = phase;
            Color phaseColor = phaseColors[(int)phase];

            button.Do_SetInputEnabled(true);
            button.Do_SetDefaultColor(phaseColor);
            // The button can be pressed only in phases other than None and Satisfied.
            button.Do_SetInputEnabled(phase != HorseCarePhase.None && phase != HorseCarePhase.Satisfied, false);
        }

        void do_SetTimer(HorseCarePhase phase, GameTime timeSpan)
        {
            // None shows no timer text.
            if(phase == HorseCarePhase.None)
            {
                timeLeftText.text = string.Empty;
                return;
            }

            timeLeftText.text = timeSpan.Get_StringTimeSpanStyle();
        }

        // Events
        void on_ButtonPressed()
        {
            // Refreshes with force only when the care was accepted.
            if (horseData.Do_PlayerCareForHorse(type))
                do_SetButton(true);
        }
    }
}
