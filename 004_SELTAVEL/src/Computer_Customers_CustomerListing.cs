/*
 * Fills one customer row with the name, join date, horse count, portrait and the objects that mark
 * the customer's type. When its remove button is pressed, it reports the row's customer back to
 * the owning screen.
 */
using System;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
	public class Computer_Customers_CustomerListing : MonoBehaviour
	{
		[SerializeField] private MH_Button removeCustomerButton;
		[SerializeField] private TextMeshProUGUI nameText;
		[SerializeField] private TextMeshProUGUI joinedText;
		[SerializeField] private TextMeshProUGUI horseCountText;
		[SerializeField] private GameObject[] pensionObjects;
		[SerializeField] private GameObject[] riderObjects;
		[SerializeField] private RawImage portraitImage;
		private CustomerData customer;
		private Action<CustomerData> onRemoveCustomer;

		private void Awake()
		{
			removeCustomerButton.onButtonPressed.AddListener(on_RemoveCustomerButton);
		}

		public void Do_SetListing(CustomerData customer, Action<CustomerData> onRemoveCustomer)
		{
			// Both values are stored so that a reused row reports the customer it shows now, not
			// an earlier one.
			this.customer = customer;
			this.onRemoveCustomer = onRemoveCustomer;

			nameText.text = customer.CharacterName;
			joinedText.text = customer.JoinedDate.Get_String();
			horseCountText.text = customer.HorseCount.ToString();

			portraitImage.texture = CharacterManager.Instance.Get_CharacterPortrait(customer.Get_PrefabKey());

			// Pension objects show only for pension customers and rider objects only for riders;
			// any other type hides both sets.
			foreach (GameObject obj in pensionObjects)
				obj.gameObject.SetActive(customer.CustomerType == CustomerType.Pension);

			foreach (GameObject obj in riderObjects)
				obj.gameObject.SetActive(customer.CustomerType == CustomerType.Rider);

			removeCustomerButton.Do_SetInputEnabled(QuestManager.Instance.Get_HasUnlock(UnlockType.Customers_Pension));
		}

		private void on_RemoveCustomerButton()
		{
			// The null-conditional call means a press before Do_SetListing has run does nothing.
			onRemoveCustomer?.Invoke(customer);
		}
	}
}
