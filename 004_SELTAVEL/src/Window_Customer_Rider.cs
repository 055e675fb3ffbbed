/*
 * Shows a rider customer's name and joined date; it keeps no state, so Do_SetWindow must run with
 * the customer before the window is shown.
 */
namespace SELTAVEL
{
    using MHUtils;
    using TMPro;
    using UnityEngine;

    public class Window_Customer_Rider : Window
    {
        [Header("Customer Rider")]
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private LocalizationText joinedText;

        public void Do_SetWindow(CustomerData customerData)
        {
            nameText.text = customerData.CharacterName;
            joinedText.Do_SetText(customerData.JoinedDate.Get_Text());
        }
    }
}
