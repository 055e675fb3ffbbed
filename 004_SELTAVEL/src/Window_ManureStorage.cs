using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The window shows a manure storage
    /// </summary>
    public class Window_ManureStorage : Window_Building
    {
        [Header("Manure Storage")]
        [SerializeField]
        private TextMeshProUGUI amountText;
        [SerializeField]
        private MH_Button manureRemovalButton;

        private Instance_ManureStorage storage;

        protected override void Awake()
        {
            base.Awake();

            manureRemovalButton.onButtonPressed.AddListener(on_ManureRemovalButton);
        }

        public void Do_SetWindow(Instance_ManureStorage storage)
        {
            base.Do_SetWindow(storage);

            this.storage = storage;

            // Shows a raw fraction, such as "12 / 40", read once when the window opens; it does
            // not refresh while the window stays open.
            amountText.text = $"{storage.StoredAmount} / {storage.MaxCapacity}";

            // The manure man can be booked once quest_manure has given the service.
            manureRemovalButton.Do_SetInputEnabled(Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Service_Manure), true);
        }

        /// <summary>
        /// Books the manure man for the storages picked in the selection window: a speed visit comes today, a
        /// regular one the next day. He charges the price at his visit.
        /// </summary>
        private async void on_ManureRemovalButton()
        {
            ScheduleData_Manure visit = await Singleton<WindowManager>.Instance.Do_AddWindow<Window_ManureStorageSelection>().Do_SetWindow(null);
            if (visit == null)
                return;

            if (visit.IsSpeedVisit)
                ScheduleManager_Manure.Instance.Do_VisitToday(visit);
            else
                ScheduleManager_Manure.Instance.Do_ScheduleVisit(visit);
        }
    }
}
