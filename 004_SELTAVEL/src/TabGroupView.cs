/*
 * Tab strip view that keeps one selected tab out of its serialized list, moves the selected state
 * from the old tab to the new one, and raises an event with the new index.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class TabGroupView : PortfolioApp.View
    {
        [BoxGroup("References")]
        [Required(), SerializeField] private RectTransform tabBar = null;

        [ReadOnly, SerializeField] private TabView selectedTab;
        /// <summary>
        /// Static, so every TabGroupView shares one stored index.
        /// </summary>
        public static int selectedTabIndex { get; private set; }

        [SerializeField] private UnityEvent<int> onTabSelected = new UnityEvent<int>();

        [SerializeField] private List<TabView> tabs = new List<TabView>();

        public override void RefreshView()
        {
            base.RefreshView();
        }

        public void SelectTab()
        {
            SelectTab(selectedTabIndex);
        }

        /// <summary>
        /// Selecting the current tab again does nothing and raises no event; an index outside the
        /// tabs list makes the list indexer throw.
        /// </summary>
        public void SelectTab(int tabIndex)
        {
            if (selectedTab == tabs[tabIndex])
                return;

            selectedTabIndex = tabIndex;

            selectedTab?.SetSelectedState(false);
            selectedTab = tabs[tabIndex];
            selectedTab.SetSelectedState(true);

            onTabSelected.Invoke(tabIndex);
        }
    }
}
