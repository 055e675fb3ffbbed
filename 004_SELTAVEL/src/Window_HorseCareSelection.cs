/*
 * Lets the player pick which stabled horses get a scheduled care visit, returning their IDs either
 * through a callback or an awaitable. Do_SetWindow builds one listing per stabled horse and
 * pre-selects either the given IDs or every horse whose care timer is in a needs-attention,
 * overdue or neglected phase. Each listing toggle calls back into on_ListingToggled, which
 * recounts the selection, prices it through the hoofsmith or doctor schedule manager and enables
 * accept only when at least one horse is picked. Accepting passes the selected IDs; closing passes
 * null.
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
    /// The window that lets the player select which horses to care for during a scheduled care visit
    /// </summary>
    public class Window_HorseCareSelection : Window
    {
        [Header("Horse care selection")]
        [SerializeField]
        private SimpleLayout listingLayout;
        [SerializeField]
        private Window_HorseCareSelection_Listing listingPrefab;
        [SerializeField]
        private TextMeshProUGUI costText;
        [SerializeField]
        private LocalizationText careHeaderText;
        [SerializeField]
        private MH_Button acceptButton;

        /// <summary>
        /// Kept so on_ListingToggled can reprice the visit for the same care type on every toggle.
        /// </summary>
        private HorseCareType careType;
        private List<Window_HorseCareSelection_Listing> listings = new();
        /// <summary>
        /// Invoked with the selected IDs on accept, or with null when the window is closed instead.
        /// </summary>
        private Action<IEnumerable<ID>> onSelected;

        protected override void Awake()
        {
            base.Awake();

            acceptButton.onButtonPressed.AddListener(on_AcceptButton);
        }

        /// <summary>
        /// Sets the window to the selection state and displays it
        /// </summary>
        /// <param name="careType">The type of care that is scheduled</param>
        /// <param name="selectedHorses">The IDs of the horses that are, by default, selected</param>
        public async Awaitable<IEnumerable<ID>> Do_SetWindow(HorseCareType careType, IEnumerable<ID> selectedHorses)
        {
            IEnumerable<ID> ids = null;
            bool hasSelected = false;
            // The callback is the only place hasSelected is set, so the loop below keeps waiting
            // until the player accepts or closes.
            Do_SetWindow(careType, selectedHorses, (_ids) =>
            {
                ids = _ids;
                hasSelected = true;
            });

            while (!hasSelected)
            {
                // Polls once per frame; if the window is closed, ids is null and the caller
                // receives null.
                await Awaitable.NextFrameAsync();
            }

            return ids;
        }

        /// <summary>
        /// Sets the window to the selection state
        /// </summary>
        /// <param name="careType">The type of care that is scheduled</param>
        /// <param name="selectedHorses">The IDs of the horses that are, by default, selected</param>
        /// <param name="onSelected">Called when the player confirms their selection</param>
        public void Do_SetWindow(HorseCareType careType, IEnumerable<ID> selectedHorses, Action<IEnumerable<ID>> onSelected)
        {
            this.careType = careType;
            this.onSelected = onSelected;

            var horses = MHUtils.Singleton<HorseManager>.Instance.Get_StabledHorseData();
            // Only null triggers the default selection; an empty, non-null collection leaves every
            // horse unselected.
            if (selectedHorses == null)
            {
                selectedHorses = get_DefaultSelection(horses, careType);
            }

            // The loop below pairs listing i with horse i, so it relies on MatchCount leaving
            // exactly one listing per stabled horse.
            Recycler.MatchCount(horses.Count(), ref listings, listingPrefab, listingLayout.RectTransform);
            for (int i = 0; i < listings.Count; i++)
            {
                var horse = horses.ElementAt(i);
                listings[i].Do_SetListing(horse, careType, selectedHorses.Contains(horse.Get_ID()), on_ListingToggled);
            }

            // The key is built from the enum name, so HoofSmith gives
            // "[WIN_CARESEL_TITLE_HoofSmith]".
            careHeaderText.Do_SetText(new("Localization_Windows", $"[WIN_CARESEL_TITLE_{careType}]"));

            listingLayout.BuildLayout();
            // Run once after setup so the cost text and accept button match the initial selection
            // before any toggle.
            on_ListingToggled();
        }

        /// <summary>
        /// Hoofsmith visits are priced by ScheduleManager_Hoofsmith from the horse count alone; all
        /// other care types go to ScheduleManager_Doctor together with the type.
        /// </summary>
        public static int Get_TotalCosts(HorseCareType careType, int horses)
        {
            if (careType == HorseCareType.HoofSmith)
            {
                return ScheduleManager_Hoofsmith.Get_CostForVisit(horses);
            }
            else
            {
                return ScheduleManager_Doctor.Get_CostForVisit(careType, horses);
            }
        }

        private IEnumerable<ID> get_DefaultSelection(IEnumerable<HorseData_Stabled> horses, HorseCareType careType)
        {
            var defaultSelection = new List<ID>();
            foreach (var horse in horses)
            {
                horse.Get_TimerState(careType, out var phase, out _);
                // Uses the same three phases that make a listing show its needs-attention marker.
                if (phase == HorseCarePhase.NeedsAttention ||
                    phase == HorseCarePhase.Overdue ||
                    phase == HorseCarePhase.Neglected)
                {
                    defaultSelection.Add(horse.Get_ID());
                }
            }

            return defaultSelection;
        }

        private void on_ListingToggled()
        {
            int selectedHorses = 0;
            foreach (var listing in listings)
            {
                if (listing.IsSelected)
                selectedHorses++;
            }

            // For example, three selected horses on a hoofsmith visit cost
            // ScheduleManager_Hoofsmith.Get_CostForVisit(3).
            int cost = Get_TotalCosts(careType, selectedHorses);

            costText.text = MoneyUI.Do_FormatMoney(cost, true);

            // With zero horses selected the player cannot accept an empty visit.
            acceptButton.Do_SetInputEnabled(selectedHorses > 0, true);
        }

        private void on_AcceptButton()
        {
            // A set, so a horse ID can appear only once in the result.
            var ids = new HashSet<ID>();
            foreach (var listing in listings)
            {
                if (listing.IsSelected)
                {
                    ids.Add(listing.HorseID);
                }
            }

            onSelected?.Invoke(ids);
            // The callback runs before the window closes.
            do_Close();
        }

        protected override void on_CloseButton()
        {
            base.on_CloseButton();
            // Closing reports null, which callers treat as a cancelled selection.
            onSelected?.Invoke(null);
        }
    }
}
