/*
 * Lets the player pick which manure storages a removal visit should empty and whether it is a
 * speed visit, returning a ScheduleData_Manure or null. Setup pre-selects the storages from the
 * given data or those at least half full, and enables the speed toggle only once its service is
 * unlocked. Every listing toggle and speed toggle reprices the visit through
 * ScheduleManager_Manure. Accepting builds the schedule data with its day and cost; closing
 * returns null.
 */
using MHUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The window that lets the player select storages to be emptied during a manure removal visit
    /// </summary>
    public class Window_ManureStorageSelection : Window
    {
        [Header("Manure storage selection")]
        [SerializeField]
        private SimpleLayout listingLayout;
        [SerializeField]
        private Window_ManureStorageSelection_Listing listingPrefab;
        [SerializeField]
        private TextMeshProUGUI costText;
        [SerializeField]
        private ToggleButton speedVisitToggle;
        [SerializeField]
        private MH_Button acceptButton;

        private List<Window_ManureStorageSelection_Listing> listings = new();
        /// <summary>
        /// Receives the finished schedule data on accept, or null when the window is closed.
        /// </summary>
        private Action<ScheduleData_Manure> onSelected;

        protected override void Awake()
        {
            base.Awake();

            // The speed toggle changes the price, so it gets its own handler next to the accept
            // button.
            speedVisitToggle.Do_Subscribe(on_SpeedVisitToggled);
            acceptButton.onButtonPressed.AddListener(on_AcceptButton);
        }

        /// <summary>
        /// Sets the window to the selection state and displays it
        /// </summary>
        /// <param name="data">The selection data to show. Set to null to default</param>
        public async Awaitable<ScheduleData_Manure> Do_SetWindow(ScheduleData_Manure data)
        {
            bool hasSelected = false;
            Do_SetWindow(data, (_data) =>
            {
                // Reuses the parameter as the result; closing the window sets it to null.
                data = _data;
                hasSelected = true;
            });

            while (!hasSelected)
            {
                await Awaitable.NextFrameAsync();
            }

            return data;
        }

        /// <summary>
        /// Sets the window to the selection state
        /// </summary>
        /// <param name="data">The selection data to show. Set to null to default</param>
        /// <param name="onSelected">Called when the player confirms their selection</param>
        public void Do_SetWindow(ScheduleData_Manure data, Action<ScheduleData_Manure> onSelected)
        {
            this.onSelected = onSelected;

            var storages = Singleton<BuildingManager>.Instance.Get_Buildings<Instance_ManureStorage>();
            IEnumerable<ID> selectedStorages;
            // With no data, the default selection is used and the speed visit starts off.
            if (data == null)
            {
                selectedStorages = get_DefaultSelection(storages);
                speedVisitToggle.Do_SetSelected(false);
            }
            else
            {
                selectedStorages = data.Get_IDs();
                speedVisitToggle.Do_SetSelected(data.IsSpeedVisit);
            }
            // The toggle still shows its state from the data but can only be changed once the
            // speed service is unlocked.
            speedVisitToggle.Do_SetInputEnabled(Singleton<QuestManager>.Instance.Get_HasUnlock(UnlockType.Service_Manure_Speed));

            // Listing i is paired with storage i, so this relies on MatchCount leaving one listing
            // per storage.
            Recycler.MatchCount(storages.Count(), ref listings, listingPrefab, listingLayout.RectTransform);
            for (int i = 0; i < listings.Count; i++)
            {
                var storage = storages.ElementAt(i);
                listings[i].Do_SetListing(storage, selectedStorages.Contains(storage.Get_ID()), on_ListingToggled);
            }

            listingLayout.BuildLayout();
            
            // Sets the cost text and accept button for the initial selection.
            on_ListingToggled();
        }

        private IEnumerable<ID> get_DefaultSelection(IEnumerable<Instance_ManureStorage> storages)
        {
            var defaultSelection = new List<ID>();
            foreach (var storage in storages)
            {
                // A storage at exactly 0.5 is selected by default; one at 0.49 is not.
                if (storage.StoredPercentage.PercentageValue >= 0.5f)
                {
                    defaultSelection.Add(storage.Get_ID());
                }
            }

            return defaultSelection;
        }

        /// <summary>
        /// Returns the price and also outputs the selected count, so a single pass drives both the
        /// cost text and the accept button.
        /// </summary>
        private int get_Cost(out int selectedListings)
        {
            selectedListings = 0;
            foreach (var listing in listings)
            {
                if (listing.IsSelected)
                {
                    selectedListings++;
                }
            }

            // The speed flag is read live from the toggle, so the price follows its current state.
            return Singleton<ScheduleManager_Manure>.Instance.Get_CostToEmpty(selectedListings, speedVisitToggle.Get_IsSelected());
        }

        private void on_ListingToggled()
        {
            int cost = get_Cost(out int selectedListings);

            costText.text = MoneyUI.Do_FormatMoney(cost, true);

            // With nothing selected, accept stays disabled.
            acceptButton.Do_SetInputEnabled(selectedListings > 0, true);
        }

        private void on_SpeedVisitToggled(bool isSelected)
        {
            // When a speed visit can no longer happen today, the toggle is switched back off and a
            // popup explains why; otherwise the cost is recomputed for the new speed state.
            if (isSelected && !Singleton<ScheduleManager_Manure>.Instance.Get_CanVisitToday())
            {
                speedVisitToggle.Do_SetSelected(false);
                Window_Popup.Show(new("Localization_Events", "[SPEEDVISIT_TOOLATE]"), false);
            }
            else
            {
                on_ListingToggled();
            }
        }
    
        private void on_AcceptButton()
        {
            var ids = new HashSet<ID>();
            foreach (var listing in listings)
            {
                if (listing.IsSelected)
                {
                    ids.Add(listing.StorageID);
                }
            }

            // The cost is recomputed at accept time and stored in the schedule data.
            int cost = get_Cost(out _);

            var currentDay = Singleton<TimeManager>.Instance.CurrentDay;

            bool isSpeedVisit = speedVisitToggle.Get_IsSelected();

            // A regular visit is scheduled for the next day
            if (!isSpeedVisit)
                currentDay++;

            // A speed visit keeps today's day number, and a regular visit uses the next day, so on
            // day 10 it is scheduled for day 11.
            var data = new ScheduleData_Manure(isSpeedVisit, currentDay, ids, cost);

            onSelected?.Invoke(data);
            do_Close();
        }

        protected override void on_CloseButton()
        {
            base.on_CloseButton();
            // Closing reports null after the base close, which callers treat as cancelled.
            onSelected?.Invoke(null);
        }
    }
}
