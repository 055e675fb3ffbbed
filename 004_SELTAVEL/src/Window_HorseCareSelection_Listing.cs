using MHUtils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    /// <summary>
    /// A collapsible listing info displayed in the care selection window
    /// </summary>
    public class Window_HorseCareSelection_Listing : MonoBehaviour
    {
        /// <summary> The ID of the listed horse </summary>
        public ID HorseID { get; private set; }
        /// <summary> True if the listing is currently selected </summary>
        public bool IsSelected
        {
            get
            {
                // Selection state lives only in the toggle button, so it is read from there every
                // time and never cached.
                return toggleButton.Get_IsSelected();
            }
        }

        [SerializeField]
        private TextMeshProUGUI horseNameText;
        [SerializeField]
        private RawImage horseAvatarImage;
        [SerializeField]
        private GameObject needsAttentionObject;
        [SerializeField]
        private GameObject doesntNeedAttentionObject;
        [SerializeField]
        private TextMeshProUGUI timeText;
        [SerializeField]
        private LocalizationText careTypeText;
        [SerializeField]
        private ToggleButton toggleButton;

        private Action onToggled;

        private void Awake()
        {
            // Subscribed once in Awake; a pooled listing that gets reused only swaps the onToggled
            // target in Do_SetListing.
            toggleButton.Do_Subscribe(on_Toggled);
        }

        /// <summary>
        /// Sets the prefab to display the given details
        /// </summary>
        /// <param name="horse">The horse the listing is for</param>
        /// <param name="careType">The type of care this visit is for</param>
        /// <param name="isSelected">True if the listing is initially selected</param>
        /// <param name="onToggled">Called when the selection is toggled</param>
        public void Do_SetListing(HorseData_Stabled horse, HorseCareType careType, bool isSelected, Action onToggled)
        {
            // Replaced on every setup so a recycled listing reports to its current window, not its
            // previous one.
            this.onToggled = onToggled;

            HorseID = horse.Get_ID();

            horseNameText.text = horse.Name;
            horseAvatarImage.texture = Singleton<HorseManager>.Instance.Get_Avatar(horse.Variant);

            horse.Get_TimerState(careType, out var phase, out var time);
            bool needsAttention = phase == HorseCarePhase.NeedsAttention ||
                phase == HorseCarePhase.Overdue ||
                phase == HorseCarePhase.Neglected;
            needsAttentionObject.SetActive(needsAttention);
            doesntNeedAttentionObject.SetActive(!needsAttention);

            // A remaining time is shown only while care is Satisfied; all other phases show a
            // dash.
            timeText.text = phase == HorseCarePhase.Satisfied ? time.Get_StringTimeSpanStyle() : "-";

            careTypeText.Do_SetText(new("Localization_Windows", $"[WIN_CARESEL_TITLE_{careType}]"));

            // This is set after onToggled is assigned, so if the toggle fires on a programmatic
            // change, the window recalculates the cost.
            toggleButton.Do_SetSelected(isSelected);
        }

        private void on_Toggled(bool isSelected)
        {
            onToggled?.Invoke();
        }
    }
}
