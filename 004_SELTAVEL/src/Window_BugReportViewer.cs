/*
 * A window listing bug reports stored in DataCraft, filtered by a slider. Showing the window,
 * unless it animates from up, fetches every BugReportNode as global admin and then builds the
 * view. Moving the slider applies the new filter to each listing and lays the list out again.
 * Opening a save downloads and deserializes it, closes the window and hands both report and save
 * to the game manager.
 */
using System.Collections.Generic;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Unity;
using Telrevia.DataCraft.NodeModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MHUtils;

namespace SELTAVEL
{
    public partial class Window_BugReportViewer : Window
    {
        [Header("Bug Report Viewer")]
        [SerializeField] private Window_BugReportViewer_Listing listingPrefab;
        [SerializeField] private SimpleLayout listingLayout;
        [SerializeField] private Slider visibilitySlider;
        [SerializeField] private TextMeshProUGUI visibilityText;

        /// <summary>
        /// Slider values map straight onto these integers. The slider runs from All to Unhandled,
        /// so it can never select NONE (0).
        /// </summary>
        public enum Visibility
        {
            NONE,
            All,
            Unhidden,
            Unhandled
        }
        
        /// <summary>
        /// Static, so the fetched reports are shared by all instances and kept after the window
        /// closes.
        /// </summary>
        private static IEnumerable<BugReportNode> nodes;
        
        private Visibility visibility;

        private List<Window_BugReportViewer_Listing> listings = new List<Window_BugReportViewer_Listing>();

        protected override void Awake()
        {
            base.Awake();
            visibilitySlider.wholeNumbers = true;
            visibilitySlider.onValueChanged.AddListener(on_VisibilitySlider);
            visibilitySlider.minValue = (int)Visibility.All;
            visibilitySlider.maxValue = (int)Visibility.Unhandled; 
            visibility = Visibility.Unhandled;
            // Set without notifying, so the listener does not run before any listings exist.
            visibilitySlider.SetValueWithoutNotify((int)visibility);
        }

        public override void Do_ShowWindow(bool delay, bool animateFromUp)
        {
            if(animateFromUp == false)
            {
                do_LoadNodes();
            }
            base.Do_ShowWindow(delay, animateFromUp);
        }

        /// <summary>
        /// An async void method, so the caller does not wait for it and the view is built only once
        /// the fetch finishes.
        /// </summary>
        private async void do_LoadNodes()
        {
            nodes = await Telrevia.DataCraft.Unity.DataCraft.GetNodesAsync<BugReportNode>(q =>
            {
                q.BrowseAllAsGlobalAdmin();  
            });
            do_BuildView();
        } 
        
        private async Awaitable<SaveFile> get_SaveFile(BugReportNode bugReport)
        {
            // Returns null for a missing node, a report with no attached file, or empty downloaded
            // data. The caller turns each of these into one popup.
            if (bugReport == null) return null;
            if(bugReport.Save.HasFile == false) return null;
            var data = await bugReport.Save.DownloadByteArrayAsync();
            if (data.Get_IsEmptyCollection()) return null;
            return SaveFile.Do_DeserializeFromBytes(data);
        }
        
        private async void on_OpenSaveFile(BugReportNode bugReport)
        {
            var save = await get_SaveFile(bugReport);
            if (save == null)
            {
                Window_Popup.Show(LocString.SKIP("SaveFile is null"), false);
                return;
            }
            
            // Closes this window before loading, so the simulation starts with the list out of the
            // way.
            do_Close();
            GameManager_BugReportViewer.Do_LoadSaveFile(bugReport, save);
        }
        
        private void on_VisibilitySlider(float value)
        {
            // Slider values are floats, so rounding turns, for example, 2.0 into 2, which is
            // Unhidden.
            var visibilityValue = Mathf.RoundToInt(value);
            visibility = (Visibility)visibilityValue;
            visibilityText.text = visibility.ToString();
            
            foreach (var listing in listings)
            {
                listing.Do_SetVisibility(visibility);
            }

            listingLayout.BuildLayout();
        }
    }
}
