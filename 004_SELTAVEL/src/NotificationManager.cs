/*
 * Records every notification and displays it. Warnings join a queue and show one at a time in a
 * modal popup that pauses time and blocks input until the queue is empty. Other types get a
 * recycled timed popup in a layout; when one leaves, the others slide to their new slots. The
 * history button opens a window with a copy of every notification recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MHUtils;

namespace SELTAVEL
{
    public class NotificationManager : Singleton<NotificationManager>
    {
        [SerializeField] NotificationPopup popupPrefab;
        [SerializeField] SimpleLayout popupLayout;
        [SerializeField] GameObject warningPopup;
        [SerializeField] LocalizationText warningText;
        [SerializeField] MH_Button historyButton;
        [SerializeField] MH_Button closeWarningButton;

        List<Notification> notificationHistory = new List<Notification>();
        List<NotificationPopup> notificationPopups = new List<NotificationPopup>();
        /// <summary>
        /// True while the warning popup is open; new warnings only join the queue until it closes.
        /// </summary>
        bool isShowingWarning;
        Queue<LocString> warningQueue = new Queue<LocString>();
        ActionToken disableInputToken;
        ActionToken stopTimeToken;

        protected override void Awake()
        {
            base.Awake();

            historyButton.onButtonPressed.AddListener(on_ShowHistory);
            closeWarningButton.onButtonPressed.AddListener(on_CloseWarning);
            warningPopup.SetActive(false);
        }

        // Public Functions
        public void Do_AddNotification(Notification notification)
        {
            notificationHistory.Add(notification);

            if(notification.Type == NotificationType.Warning)
            {
                warningQueue.Enqueue(notification.Text);
                // Shows the warning at once only when no warning is open; otherwise the close
                // button moves through the queue.
                if (!isShowingWarning)
                    do_NextWarning();
            }
            else
            {
                NotificationPopup popup = Recycler.Retrieve<NotificationPopup>(popupPrefab, popupLayout.RectTransform);
                notificationPopups.Add(popup);
                // Built once so the new popup gets a slot, and again after Do_SetPopup has resized
                // it.
                popupLayout.BuildLayout();

                popup.Do_SetPopup(notification, 300f, () => do_RemovePopup(popup));
                popupLayout.BuildLayout();

                popup.Do_FadeIn();
            }
        }

        void do_RemovePopup(NotificationPopup popup)
        {
            if(notificationPopups.Contains(popup))
                notificationPopups.Remove(popup);
            // Moved out of the layout so the rebuild below leaves it out while it fades.
            popup.transform.SetParent(transform);

            // Saves the old positions, rebuilds, then has each popup animate from its saved spot
            // to its new one.
            for (int i = 0; i < notificationPopups.Count; i++)
                notificationPopups[i].Do_SavePosition();
            popupLayout.BuildLayout();
            for (int i = 0; i < notificationPopups.Count; i++)
                notificationPopups[i].Do_MoveToPosition();

            popup.Do_FadeOut();
        }

        // Warning Functions
        void do_NextWarning()
        {
            // An empty queue releases the tokens and hides the popup.
            if(warningQueue.Count == 0)
            {
                ActionToken.Do_Return(ref disableInputToken);
                ActionToken.Do_Return(ref stopTimeToken);

                isShowingWarning = false;
                warningPopup.SetActive(false);
            }
            else
            {
                // Refreshing on each warning keeps a single token of each kind held.
                InputManager.Instance.disableTokenKeeper.Do_RefreshToken(ref disableInputToken);
                TimeManager.Instance.pauseTokenKeeper.Do_RefreshToken(ref stopTimeToken);

                warningText.Do_SetText(warningQueue.Dequeue());

                isShowingWarning = true;
                warningPopup.SetActive(true);
                // The close button stays disabled for 2 s after each warning appears.
                closeWarningButton.Do_SetInputEnabled(false, true);
                StartCoroutine(Coroutines.InvokeAction(2f, () => closeWarningButton.Do_SetInputEnabled(true, true)));
            }
        }

        // Events
        void on_ShowHistory()
        {
            // ToArray passes a snapshot, so later notifications do not change an open window.
            WindowManager.Instance.Do_AddWindow<Window_NotificationHistory>().Do_SetWindow(notificationHistory.ToArray());
        }
        void on_CloseWarning()
        {
            do_NextWarning();
        }
    }
}
