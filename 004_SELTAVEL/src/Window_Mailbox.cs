/*
 * Shows a mailbox in two views: an overview listing every delivered letter in reverse order, and a
 * letter view for a single opened letter. Letters are looked up by their index in the mail
 * manager's delivered list, both when opening and when deleting. Opening a letter marks it read
 * and asks the mailbox to recheck its unread state. Deleting, cleaning up and going back all
 * rebuild the overview from the current delivered mail.
 */
using MHUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    /// <summary>
    /// The window that shows a mailbox
    /// </summary>
    public class Window_Mailbox : Window_Building
    {
        [Header("Mailbox")]
        [SerializeField]
        private GameObject overviewObject;
        [SerializeField]
        private Window_Mailbox_Listing listingPrefab;
        [SerializeField]
        private SimpleLayout listingLayout;
        [SerializeField]
        private GameObject noMailObject;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private MH_Button cleanUpButton;
        [Space]
        [SerializeField]
        private GameObject letterviewObject;
        [SerializeField]
        private TextMeshProUGUI senderText;
        [SerializeField]
        private LocalizationText dateText;
        [SerializeField]
        private LocalizationText letterText;
        [SerializeField]
        private MH_Button deleteButton;
        [SerializeField]
        private MH_Button backButton;

        /// <summary>
        /// Stored so opening a letter can make this mailbox refresh its unread state.
        /// </summary>
        private Instance_Mailbox mailbox;
        private List<Window_Mailbox_Listing> listings = new();
        /// <summary>
        /// Index into the delivered mail of the letter open in the letter view, used by the delete
        /// button.
        /// </summary>
        private int mailIndex;

        protected override void Awake()
        {
            base.Awake();

            cleanUpButton.onButtonPressed.AddListener(on_CleanUpButton);
            deleteButton.onButtonPressed.AddListener(on_DeleteButton);
            backButton.onButtonPressed.AddListener(on_BackButton);
        }

        public void Do_SetWindow(Instance_Mailbox mailbox)
        {
            base.Do_SetWindow(mailbox);

            this.mailbox = mailbox;

            do_SetOverview();
        }

        private void do_SetOverview()
        {
            var mail = Singleton<ScheduleManager_Mail>.Instance.Get_DeliveredMail();

            Recycler.MatchCount(mail.Count(), ref listings, listingPrefab, listingLayout.RectTransform);
            for (int i = 0; i < listings.Count; i++)
            {
                // Reverses the order: with 3 letters, listing 0 shows mail index 2 and listing 2
                // shows index 0. j is declared inside the loop, so each closure keeps its own
                // index.
                int j = listings.Count - 1 - i;
                listings[i].Do_SetListing(mail.ElementAt(j), () => do_OpenLetter(j));
            }

            listingLayout.BuildLayout();

            // The empty-mail placeholder is shown only when there are no listings.
            noMailObject.SetActive(listings.Count == 0);

            overviewObject.SetActive(true);
            letterviewObject.SetActive(false);

            // A normalized position of 1 scrolls the list back to the top.
            scrollRect.verticalNormalizedPosition = 1f;
        }

        private void do_OpenLetter(int index)
        {
            var letter = Singleton<ScheduleManager_Mail>.Instance.Get_DeliveredMail().ElementAt(index);
            // The letter is marked read before the mailbox rechecks, so the unread check already
            // sees it as read.
            letter.Do_Read();
            mailbox.Do_CheckUnreadMail();
            mailIndex = index;

            senderText.text = letter.SenderName;
            dateText.Do_SetText(letter.DeliveredDate.Get_Text());

            letterText.Do_SetText(letter.Get_LocString());

            overviewObject.SetActive(false);
            letterviewObject.SetActive(true);
        }

        private void on_CleanUpButton()
        {
            // The cleanup runs only from the popup's confirm callback; the overview is then
            // rebuilt to drop removed letters.
            Window_Popup.Show(new("Localization_Windows", "[WIN_MAIL_CLEAN_CONFIRM]"), () =>
            {
                Singleton<ScheduleManager_Mail>.Instance.Do_CleanUpMail();
                do_SetOverview();
            }, null, false);
        }

        private void on_DeleteButton()
        {
            var letter = Singleton<ScheduleManager_Mail>.Instance.Get_DeliveredMail().ElementAt(mailIndex);
            // Read letters are deleted straight away; unread ones need confirmation first.
            if (letter.Status == LetterStatus.Read)
            {
                deleteLetter();

                return;
            }

            Window_Popup.Show(new("Localization_Windows", "[WIN_MAIL_DELETE_CONFIRM]"), deleteLetter, null, false);

            // Captures the letter looked up above, so the confirmed delete removes that same
            // letter and returns to the overview.
            void deleteLetter()
            {
                Singleton<ScheduleManager_Mail>.Instance.Do_DeleteLetter(letter);
                do_SetOverview();
            }
        }

        private void on_BackButton()
        {
            do_SetOverview();
        }
    }
}
