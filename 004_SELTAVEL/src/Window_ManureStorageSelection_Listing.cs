/*
 * Fills one row of a manure storage selection list. Do_SetListing copies a storage's fill level,
 * amount text, schedule state and selected flag into the row's widgets, and it keeps the caller's
 * callback. The toggle subscription made in Awake passes every toggle on to that callback, which
 * can read IsSelected and StorageID back from the row.
 */
using System;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Window_ManureStorageSelection_Listing : MonoBehaviour
    {
        [SerializeField]
        private Image fillImage = default;

        [SerializeField]
        private TextMeshProUGUI[] filledText = default;

        [SerializeField]
        private GameObject scheduledTodayObject = default;

        [SerializeField]
        private GameObject scheduledTomorrowObject = default;

        [SerializeField]
        private GameObject notScheduledObject = default;

        [SerializeField]
        private ToggleButton toggleButton = default;



        private Action onToggled;



        public bool IsSelected => toggleButton.Get_IsSelected();
        public ID StorageID { get; private set; }



        private void Awake()
        {
            toggleButton.Do_Subscribe(on_Toggled);
        }



        /// <summary>
        /// Can be called again to reuse the row, and each call replaces the stored callback and ID.
        /// </summary>
        public void Do_SetListing(Instance_ManureStorage storage, bool isSelected, Action onToggled)
        {
            this.onToggled = onToggled;

            StorageID = storage.Get_ID();

            Percentage percentage = storage.StoredPercentage;
            fillImage.fillAmount = percentage.PercentageValue;

            string fillText = $"{storage.StoredAmount} / {storage.MaxCapacity}";

            foreach(TextMeshProUGUI text in filledText)
            {
                text.text = fillText;
            }

            // 0 = Today, 1 = Tomorrow, 2 = N/A.
            int scheduleStatus = MHUtils.Singleton<ScheduleManager_Manure>.Instance.Get_IsStorageScheduledToday(storage) ? 0
                : MHUtils.Singleton<ScheduleManager_Manure>.Instance.Get_IsStorageScheduled(storage) ? 1
                : 2;
            // Today is checked first, so a storage scheduled today shows only the today marker,
            // and any other scheduled storage gets the tomorrow marker.
            scheduledTodayObject.SetActive(scheduleStatus == 0);
            scheduledTomorrowObject.SetActive(scheduleStatus == 1);
            notScheduledObject.SetActive(scheduleStatus == 2);

            toggleButton.Do_SetSelected(isSelected);
        }



        private void on_Toggled(bool isSelected)
        {
            onToggled?.Invoke();
        }
    }
}
