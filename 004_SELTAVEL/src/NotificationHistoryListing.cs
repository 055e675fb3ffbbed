/*
 * Fills one row of the notification history. It shows the info or warning icon, the date and the
 * text, then sets the row's height to fit the text.
 */
using UnityEngine;
using TMPro;

namespace SELTAVEL
{
    public class NotificationHistoryListing : MonoBehaviour
    {
        [SerializeField] RectTransform thisRectT;
        [SerializeField] GameObject infoObject;
        [SerializeField] GameObject warningObject;
        [SerializeField] LocalizationText dateText;
        [SerializeField] LocalizationText notificationText;
        [SerializeField] TextMeshProUGUI notificationTMP;
        [SerializeField] RectTransform textRectT;

        public void Do_SetListing(Notification notification)
        {
            infoObject.SetActive(notification.Type == NotificationType.Info);
            warningObject.SetActive(notification.Type == NotificationType.Warning);

            dateText.Do_SetText(notification.Date.Get_Text());
            notificationText.Do_SetText(notification.Text);

            // Height is the text's top inset (-offsetMax.y) plus its preferred height plus 10; for
            // example, offsetMax.y = -20 and a preferred height of 40 give 70.
            thisRectT.sizeDelta = new Vector2(thisRectT.sizeDelta.x, -textRectT.offsetMax.y + notificationTMP.preferredHeight + 10f);
        }
    }
}
