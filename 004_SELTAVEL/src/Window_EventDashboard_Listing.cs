/*
 * One row of the event dashboard. Do_SetListing keeps the event and a callback and writes each
 * event field into its label as text. The send button then hands the stored event back through
 * that callback, so the owner decides what sending does.
 */
namespace SELTAVEL
{
    using System;
    using MHUtils;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class Window_EventDashboard_Listing : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI typeText;
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI descriptionText;
        [SerializeField]
        private TextMeshProUGUI requiredExpText;
        [SerializeField]
        private TextMeshProUGUI weightText;
        [SerializeField]
        private TextMeshProUGUI durationText;
        [SerializeField]
        private TextMeshProUGUI costText;
        [SerializeField]
        private TextMeshProUGUI percentagePointsText;
        [SerializeField]
        private MH_Button sendButton;

        private SaveEvent saveEvent;
        /// <summary>
        /// Null until Do_SetListing runs; the ?.Invoke makes a press before setup do nothing.
        /// </summary>
        private Action<SaveEvent> onSendEvent;

        private void Awake()
        {
            // Added once in Awake, so repeated Do_SetListing calls only replace the event and
            // callback, never the listener.
            this.sendButton.onButtonPressed.AddListener(this.on_SendEvent);
        }

        public void Do_SetListing(SaveEvent saveEvent, Action<SaveEvent> onSendEvent)
        {
            this.saveEvent = saveEvent;
            this.onSendEvent = onSendEvent;

            // Type is cast to the EventType enum so its member name is shown; a number with no
            // named member shows as digits.
            this.typeText.text = ((EventType)saveEvent.Type).ToString();
            this.titleText.text = saveEvent.Title.ToString();
            this.descriptionText.text = saveEvent.Description.ToString();
            this.requiredExpText.text = saveEvent.RequiredExperience.ToString();
            this.weightText.text = saveEvent.Weight.ToString();
            this.durationText.text = saveEvent.Duration.ToString();
            this.costText.text = saveEvent.Cost.ToString();
            // A percent sign is appended, so 15 shows as "15%".
            this.percentagePointsText.text = saveEvent.Percentage.ToString() + "%";
        }

        private void on_SendEvent()
        {
            this.onSendEvent?.Invoke(this.saveEvent);
        }
    }
}
