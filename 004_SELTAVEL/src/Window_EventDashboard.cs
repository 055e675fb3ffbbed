/*
 * on_PlayEvent closes the window and then passes the event to EventManager.Test_PlayEvent; its
 * signature matches the Action<SaveEvent> callback that
 * Window_EventDashboard_Listing.Do_SetListing takes.
 */
namespace SELTAVEL
{
    using System.Collections.Generic;
    using MHUtils;
    using TMPro;
    using UnityEngine;

    public class Window_EventDashboard : Window
    {
        [SerializeField]
        private Window_EventDashboard_Listing listingPrefab;
        [SerializeField]
        private SimpleLayout layout;

        private readonly List<Window_EventDashboard_Listing> listings = new List<Window_EventDashboard_Listing>();

        public void Do_SetWindow()
        {
        }

        private void on_PlayEvent(SaveEvent gameEvent)
        {
            this.do_Close();

            Singleton<EventManager>.Instance.Test_PlayEvent(gameEvent);
        }
    }
}
