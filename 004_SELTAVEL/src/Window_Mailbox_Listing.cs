/*
 * Shows one delivered letter in the mailbox overview, with its sender, delivery date and read
 * state, and forwards presses to a callback. Read and unread letters differ in icon, button colour
 * and the important marker, which is visible only for unread letters. Each call to Do_SetListing
 * replaces the press callback and tilts the icon randomly.
 */
using MHUtils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    /// <summary>
    /// Listing info for the mail that appears in the Mailbox
    /// </summary>
    public class Window_Mailbox_Listing : MonoBehaviour
    {
        [SerializeField]
        private MH_Button button;
        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private Sprite readIcon;
        [SerializeField]
        private Color readColor;
        [SerializeField]
        private Sprite unreadIcon;
        [SerializeField]
        private Color unreadColor;
        [SerializeField]
        private RectTransform iconImageRectT;
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private LocalizationText dateText;
        [SerializeField]
        private GameObject importantObject;

        /// <summary>
        /// Replaced on every Do_SetListing, so a reused listing opens only its latest letter.
        /// </summary>
        private Action onPressed;

        private void Awake()
        {
            // Subscribed once here; the listing's behaviour changes only through onPressed.
            button.onButtonPressed.AddListener(on_ButtonPressed);
        }

        /// <summary>
        /// Sets the listing with the given data
        /// </summary>
        /// <param name="letter">The mail the listing is for</param>
        /// <param name="onPressed">Called when the button is pressed</param>
        public void Do_SetListing(Letter letter, Action onPressed)
        {
            this.onPressed = onPressed;

            bool isRead = letter.Status == LetterStatus.Read;

            nameText.text = letter.SenderName;
            dateText.Do_SetText(letter.DeliveredDate.Get_Text());
            iconImage.sprite = isRead ? readIcon : unreadIcon;
            button.Do_SetDefaultColor(isRead ? readColor : unreadColor);
            importantObject.SetActive(!isRead);

            // Picks a new random tilt between -15 and 15 degrees each time the listing is set, so
            // rebuilding the overview changes the angles.
            iconImageRectT.localEulerAngles = new(0, 0, UnityEngine.Random.Range(-15f, 15f));
        }

        private void on_ButtonPressed()
        {
            onPressed?.Invoke();
        }
    }
}
