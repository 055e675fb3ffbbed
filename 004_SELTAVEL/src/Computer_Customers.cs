/*
 * Lists the current customers and lets the player switch whether new pension and rider customers
 * are accepted. Each time the screen is about to be shown, do_SetCustomers reads CustomerManager,
 * HorseManager and QuestManager and rebuilds the toggles, counts and listing rows. Pooled rows are
 * resized with Recycler.MatchCount and then filled one by one. Removing a customer goes through a
 * popup, after which the whole screen is rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using TMPro;
using UnityEngine;
using static MH_UI.UIManager;

namespace SELTAVEL
{
	public class Computer_Customers : Computer_Screen
	{
		[Header("Customers")]
		[SerializeField] private SimpleLayout mainLayout;
		[SerializeField] private ToggleButton allowNewPensionCustomersToggle;
		[SerializeField] private GameObject alllowNewPensionCustomersBlocker;
		[SerializeField] private ToggleButton allowNewRiderCustomersToggle;
		[SerializeField] private GameObject allowNewRiderCustomersBlocker;
		[SerializeField] private TextMeshProUGUI pensionCustomersText;
		[SerializeField] private TextMeshProUGUI pensionHorsesText;
		[SerializeField] private TextMeshProUGUI riderCustomersText;
		[SerializeField] private GameObject noCustomersObject;
		[SerializeField] private Computer_Customers_CustomerListing customerListingPrefab;
		[SerializeField] private SimpleLayout customerListingLayout;
		private List<Computer_Customers_CustomerListing> customerListings = new List<Computer_Customers_CustomerListing>();

		protected override void Awake()
		{
			base.Awake();

			// The toggles write straight to CustomerManager, and the screen reads the same setting
			// back on its next rebuild.
			allowNewPensionCustomersToggle.Do_Subscribe(on_AllowNewPensionCustomersToggled);
			allowNewRiderCustomersToggle.Do_Subscribe(on_AllowNewRiderCustomersToggled);
		}

		private void do_SetCustomers()
		{
			allowNewPensionCustomersToggle.Do_SetSelected(CustomerManager.Instance.Get_IsAcceptingCustomers(CustomerType.Pension));
			// Each blocker stays active until its quest unlock is gained; riders use their own
			// unlock below.
			alllowNewPensionCustomersBlocker.SetActive(QuestManager.Instance.Get_HasUnlock(UnlockType.Customers_Pension) == false);

			allowNewRiderCustomersToggle.Do_SetSelected(CustomerManager.Instance.Get_IsAcceptingCustomers(CustomerType.Rider));
			allowNewRiderCustomersBlocker.SetActive(QuestManager.Instance.Get_HasUnlock(UnlockType.Customers_Riders) == false);

			pensionCustomersText.text = CustomerManager.Instance.Get_CustomerCount(CustomerType.Pension).ToString();
			pensionHorsesText.text = HorseManager.Instance.Get_HorseCount(HorseType.Pension).ToString();
			riderCustomersText.text = CustomerManager.Instance.Get_CustomerCount(CustomerType.Rider).ToString();

			IEnumerable<CustomerData> customers = CustomerManager.Instance.Get_Customers();
			// A null or empty collection takes this path: pooled rows are matched down to zero and
			// the empty notice is shown instead.
			if (customers == null || customers.Count() == 0)
			{
				noCustomersObject.SetActive(true);
				Recycler.MatchCount(0, ref customerListings, customerListingPrefab, customerListingLayout.RectTransform);
				customerListingLayout.BuildLayout();
				mainLayout.BuildLayout();
				return;
			}

			// The loop below indexes customerListings up to the customer count, so MatchCount has
			// to leave at least that many rows. With three customers, rows 0 to 2 get customers 0
			// to 2 in the manager's order.
			Recycler.MatchCount(customers.Count(), ref customerListings, customerListingPrefab, customerListingLayout.RectTransform);
			for (int i = 0; i < customers.Count(); i++)
			{
				customerListings[i].Do_SetListing(customers.ElementAt(i), on_RemoveCustomer);
			}

			noCustomersObject.SetActive(false);
			customerListingLayout.BuildLayout();
			mainLayout.BuildLayout();
		}

		private void on_AllowNewPensionCustomersToggled(bool isOn)
		{
			CustomerManager.Instance.Do_SetIsAcceptingCustomers(CustomerType.Pension, isOn);
		}

		private void on_AllowNewRiderCustomersToggled(bool isOn)
		{
			CustomerManager.Instance.Do_SetIsAcceptingCustomers(CustomerType.Rider, isOn);
		}

		private void on_RemoveCustomer(CustomerData customer)
		{
			// Removal and the rebuild happen only inside the callback given to the popup, not when
			// the button is pressed.
			Window_Popup.Show(new LocString("Localization_Computer", "[COMP_CUSTOMER_REMOVE]", customer.CharacterName), () =>
			{
				CustomerManager.Instance.Do_RemoveCustomer(customer);
				do_SetCustomers();
			});
		}

		protected override void on_BeforeShow()
		{
			base.on_BeforeShow();
			// The screen is rebuilt on every show, so counts and rows reflect changes made since
			// the last visit.
			do_SetCustomers();
		}
	}
}
