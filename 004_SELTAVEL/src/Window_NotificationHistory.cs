/*
 * Fills the notification history window. Recycler matches the number of listing rows to the array,
 * each row gets the notification at the same index, the layout is rebuilt and the list scrolls to
 * the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MHUtils;

namespace SELTAVEL
{
    public class Window_NotificationHistory : Window
    {
        [Header("NotificationHistoryWindow")]
        [SerializeField] NotificationHistoryListing listingPrefab;
        [SerializeField] SimpleLayout listingLayout;
        [SerializeField] ScrollRect scrollRect;

        List<NotificationHistoryListing> listings = new List<NotificationHistoryListing>();

        public void Do_SetWindow(Notification[] history)
        {
            // After this, listings matches history index for index; an empty array leaves no rows.
            Recycler.MatchCount(history.Length, ref listings, listingPrefab, listingLayout.RectTransform);

            for (int i = 0; i < listings.Count; i++)
            {
                listings[i].Do_SetListing(history[i]);
            }

            listingLayout.BuildLayout();
            // In a ScrollRect, 1 is the top.
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
