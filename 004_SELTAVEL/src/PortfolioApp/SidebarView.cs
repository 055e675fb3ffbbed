/*
 * Owns the sidebar's rows: builds them from a prefab under a content container, tracks the
 * selected one, and exposes the row list through IList. Do_SetItemSelected deselects the old row
 * and selects the new one; SelectItem adds a duplicate check and raises onSidebarItemSelected. The
 * IList members only edit the list and never create, parent or destroy row objects.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL.PortfolioApp
{
    [SelectionBase]
    public class SidebarView : View, IList<SidebarItemView>
    {
        [SerializeField]
        [Required]
        private SidebarItemView sidebarItemPrefab;

        [SerializeField]
        [Required]
        private RectTransform sidebarItemsContentContainer;

        [SerializeField]
        [ReadOnly]
        private SidebarItemView selectedSidebarItem;

        /// <summary>
        /// Invoked with (item index, tab index) only from SelectItem, after the selection has
        /// changed.
        /// </summary>
        [SerializeField]
        private UnityEvent<int, int> onSidebarItemSelected = new UnityEvent<int, int>();

        public SidebarItemView SelectedSidebarItem => selectedSidebarItem;

        [SerializeField]
        [ReadOnly]
        private List<SidebarItemView> sidebarItems = new List<SidebarItemView>();

        public override void RefreshView()
        {
            base.RefreshView();
        }


        public SidebarItemView Add(int itemIndex, string theme, string title)
        {
            // Instantiate with a parent appends the row as the last child, so its sibling index
            // matches its list position when every row is added this way.
            var newItem = Instantiate(sidebarItemPrefab, sidebarItemsContentContainer);
            newItem.SetContent(itemIndex, theme, title);
            sidebarItems.Add(newItem);
            return newItem;
        }

        public void ClearItems()
        {
            foreach (var sidebarItem in sidebarItems)
            {
                Destroy(sidebarItem.gameObject);
            }

            sidebarItems.Clear();
            selectedSidebarItem = null;
        }

        public void SelectItem(int itemIndex, int tabIndex)
        {
            // An out-of-range index throws from the list indexer before any state changes;
            // reselecting the current row neither re-animates nor raises the event.
            if (selectedSidebarItem == sidebarItems[itemIndex])
            {
                return;
            }

            // Example: with row 0 selected, SelectItem(2, 1) deselects row 0, selects row 2, then
            // invokes the event with (2, 1).
            Do_SetItemSelected(itemIndex);
            onSidebarItemSelected.Invoke(itemIndex, tabIndex);
        }

        public void Do_SetItemSelected(int itemIndex)
        {
            // The null-conditional covers the first selection and the state after ClearItems or
            // DeselectItem; no event is raised here, so callers can sync selection silently.
            selectedSidebarItem?.SetSelectedState(false);
            selectedSidebarItem = sidebarItems[itemIndex];
            selectedSidebarItem.SetSelectedState(true);
        }

        [Button("Deselect current item")]
        public void DeselectItem()
        {
            if (selectedSidebarItem != null)
            {
                selectedSidebarItem.SetSelectedState(false);
                selectedSidebarItem = null;
            }
        }

        public void Add(SidebarItemView item)
        {
            sidebarItems.Add(item);
        }

        [Button("Clear")]
        public void Clear()
        {
            // Only empties the list: row objects stay in the hierarchy and selectedSidebarItem
            // keeps its reference, unlike ClearItems.
            sidebarItems.Clear();
        }

        public bool Contains(SidebarItemView item)
        {
            return sidebarItems.Contains(item);
        }

        public void CopyTo(SidebarItemView[] array, int arrayIndex)
        {
            sidebarItems.CopyTo(array, arrayIndex);
        }

        public bool Remove(SidebarItemView item)
        {
            return sidebarItems.Remove(item);
        }

        public int Count => sidebarItems.Count;
        public bool IsReadOnly => false;

        IEnumerator<SidebarItemView> IEnumerable<SidebarItemView>.GetEnumerator()
        {
            return sidebarItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) sidebarItems).GetEnumerator();
        }

        public int IndexOf(SidebarItemView item)
        {
            return sidebarItems.IndexOf(item);
        }

        public void Insert(int index, SidebarItemView item)
        {
            sidebarItems.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            sidebarItems.RemoveAt(index);
        }

        public SidebarItemView this[int index]
        {
            get => sidebarItems[index];
            set => sidebarItems[index] = value;
        }
    }
}
