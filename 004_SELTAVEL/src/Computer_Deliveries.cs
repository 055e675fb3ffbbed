/*
 * Hay and straw ordering screen with three panels (buying, cart and done), of which
 * do_SetScreenActive keeps one visible. Buy listings send type, amount, price and discount to
 * on_AddToCart, which spawns a cart row. Adding or removing rows, or switching speed delivery,
 * runs do_UpdateCart to redraw the totals, VAT and per-listing counts. do_Buy checks the delivery
 * day and money, charges each cost, schedules one visit and empties the cart. Every showing resets
 * speed delivery, the filters and the active panel.
 */
using System;
using System.Collections.Generic;
using MHUtils;
using TMPro;
using UnityEngine;
using static MH_UI.UIManager;

namespace SELTAVEL
{
	public class Computer_Deliveries : Computer_Screen
	{
		/// <summary>
		/// A flat fee that is added to the total when speed delivery is on and is shown as the fee
		/// on the cart panel.
		/// </summary>
		private const int speedDeliveryCost = 30;

		[Header("Deliveries buy screen")]
		[SerializeField] private GameObject buy_screen;
		[SerializeField] private Computer_Deliveries_BuyListing[] buy_listings;
		[SerializeField] private SimpleLayout buy_listingLayout;
		[SerializeField] private TextMeshProUGUI buy_cartSizeText;
		[SerializeField] private GameObject buy_cartSizeCircle;
		[SerializeField] private MH_Button buy_continueButton;
		[SerializeField] private ToggleButton buy_HayToggle;
		[SerializeField] private ToggleButton buy_StrawToggle;
		[Header("Deliveries cart screen")]
		[SerializeField] private GameObject cart_screen;
		[SerializeField] private ToggleButton cart_speedDeliveryToggle;
		[SerializeField] private Computer_Deliveries_CartListing cart_ListingPrefab;
		[SerializeField] private GameObject cart_SpeedDeliveryListing;
		[SerializeField] private TextMeshProUGUI cart_SpeedDeliveryCostText;
		[SerializeField] private SimpleLayout cart_ListingLayout;
		[SerializeField] private TextMeshProUGUI cart_DiscountText;
		[SerializeField] private GameObject cart_DiscountObject;
		[SerializeField] private TextMeshProUGUI cart_totalCostText;
		[SerializeField] private MH_Button cart_buyButton;
		[SerializeField] private MH_Button cart_backButton;
		[SerializeField] private Transform cart_buttonsParent;
		[SerializeField] private TextMeshProUGUI cart_vatAmountText;
		[Header("Deliveries done screen")]
		[SerializeField] private GameObject done_Screen;
		[SerializeField] private MH_Button done_BackButton;
		private readonly List<Computer_Deliveries_CartListing> cart_Listings = new List<Computer_Deliveries_CartListing>();

		protected override void Awake()
		{
			base.Awake();

			// Buy listing prices are worked out here, once per screen object, so they use the
			// event multiplier and discount unlock in force at that moment.
			foreach (var listing in buy_listings)
			{
				listing.Do_SetListing(on_AddToCart);
			}

			buy_continueButton.onButtonPressed.AddListener(() =>
			{
				do_SetScreenActive(cart_screen);
			});

			cart_buyButton.onButtonPressed.AddListener(do_Buy);

			cart_backButton.onButtonPressed.AddListener(() =>
			{
				do_SetScreenActive(buy_screen);
			});

			done_BackButton.onButtonPressed.AddListener(() =>
			{
				do_SetScreenActive(buy_screen);
			});

			cart_speedDeliveryToggle.Do_Subscribe(on_SpeedDeliveryToggled);
			buy_HayToggle.Do_Subscribe(on_FilterToggled);
			buy_StrawToggle.Do_Subscribe(on_FilterToggled);
		}

		protected override void on_BeforeShow()
		{
			base.on_BeforeShow();

			buy_listingLayout.BuildLayout();

			// Speed delivery starts off on each show, and its toggle can only be changed once the
			// speed delivery unlock is gained.
			cart_speedDeliveryToggle.Do_SetSelected(false);
			cart_speedDeliveryToggle.Do_SetInputEnabled(QuestManager.Instance.Get_HasUnlock(UnlockType.Service_Delivery_Speed));

			// This is called directly to hide the speed fee row and redraw the cart for the toggle
			// just reset.
			on_SpeedDeliveryToggled(false);
			do_UpdateCart();
			do_SetScreenActive(buy_screen);

			cart_SpeedDeliveryCostText.text = MoneyUI.Do_FormatMoney(speedDeliveryCost);

			buy_HayToggle.Do_SetSelected(true);
			buy_StrawToggle.Do_SetSelected(true);
			do_SetFilters();
		}

		/// <summary>
		/// Sums the cart rows by type. Row prices are already discounted, so totalDiscount is only
		/// returned for display and is not taken off. For example, hay 100 plus straw 50 plus speed
		/// 30 returns 180.
		/// </summary>
		private int get_TotalCosts(out int hayCosts, out int strawCosts, out int deliveryCosts, out int totalDiscount)
		{
			hayCosts = 0;
			strawCosts = 0;
			deliveryCosts = 0;
			totalDiscount = 0;
			foreach (var listing in cart_Listings)
			{
				if (listing.type == StorageType.Hay)
					hayCosts += listing.price;
				else if (listing.type == StorageType.Straw)
					strawCosts += listing.price;

				totalDiscount += listing.discount;
			}

			if (cart_speedDeliveryToggle.Get_IsSelected())
				deliveryCosts = speedDeliveryCost;

			return hayCosts + strawCosts + deliveryCosts;
		}

		private void do_SetFilters()
		{
			foreach (var listing in buy_listings)
			{
				if (listing.Type == StorageType.Straw)
					listing.gameObject.SetActive(buy_StrawToggle.Get_IsSelected());
				else if (listing.Type == StorageType.Hay)
					listing.gameObject.SetActive(buy_HayToggle.Get_IsSelected());
			}
			buy_listingLayout.BuildLayout();
		}

		/// <summary>
		/// The checks run in order: a speed delivery must be possible today, then the money must
		/// cover the full total. Either failure shows a popup and changes nothing.
		/// </summary>
		private void do_Buy()
		{
			bool speedDelivery = cart_speedDeliveryToggle.Get_IsSelected();

			int totalCost = get_TotalCosts(out int hayCosts, out int strawCosts, out int deliveryCosts, out int _);

			if (speedDelivery && ScheduleManager_Delivery.Instance.Get_CanVisitToday() == false)
			{
				Window_Popup.Show(new LocString("Localization_Computer", "[COMP_DELIVERY_NOSPEED]"), false);
				return;
			}

			if (FinanceManager.Instance.Get_HasEnoughMoney(totalCost) == false)
			{
				Window_Popup.Show(new LocString("Localization_Computer", "[COMP_DELIVERY_NOMONEY]"), false);
				return;
			}

			// Amounts are merged per type, so each type becomes one delivery however many rows it
			// had.
			int totalHay = 0;
			int totalStraw = 0;
			foreach (var listing in cart_Listings)
			{
				if (listing.type == StorageType.Hay)
					totalHay += listing.amount;
				else if (listing.type == StorageType.Straw)
					totalStraw += listing.amount;
			}

			// A local function that captures the costs and totals worked out above, so it uses the
			// same values whether it runs now or later from the storage popup.
			void buy()
			{
				// Each cost is charged separately so the financial history keeps hay, straw and
				// delivery apart; a zero cost is still passed through.
				FinanceManager.Instance.Do_SubtractMoney(hayCosts, FinancialHistoryType.Exp_Rec_Hay);
				FinanceManager.Instance.Do_SubtractMoney(strawCosts, FinancialHistoryType.Exp_Rec_Straw);
				FinanceManager.Instance.Do_SubtractMoney(deliveryCosts, FinancialHistoryType.Exp_Delivery);

				var deliveries = new HashSet<Delivery>();
				if (totalHay > 0)
					deliveries.Add(new Delivery(StorageType.Hay, totalHay));

				if (totalStraw > 0)
					deliveries.Add(new Delivery(StorageType.Straw, totalStraw));

				// A speed order is added as a visit on the current day; a normal order is
				// scheduled for the next day.
				if (speedDelivery)
				{
					ScheduleManager_Delivery.Instance.Do_VisitToday(
						new ScheduleData_Delivery(
							true,
							TimeManager.Instance.CurrentDay,
							deliveries)
					);
				}
				else
				{
					ScheduleManager_Delivery.Instance.Do_ScheduleVisit(
						new ScheduleData_Delivery(
							false,
							TimeManager.Instance.CurrentDay + 1,
							deliveries)
					);
				}

				do_SetScreenActive(done_Screen);

				foreach (var listing in cart_Listings)
				{
					// Rows are hidden first because Destroy only takes effect at the end of the
					// frame.
					listing.gameObject.SetActive(false);
					Destroy(listing.gameObject);
				}
				cart_Listings.Clear();
				// Redraws with an empty cart, so totals drop to zero and every buy listing count
				// clears.
				do_UpdateCart();
			}

			// A lack of storage space only warns: the popup receives buy as its callback, so the
			// order can still go through.
			if (
					BuildingManager.Instance.Get_CanStoreResources(StorageType.Hay, totalHay) == false ||
					BuildingManager.Instance.Get_CanStoreResources(StorageType.Straw, totalStraw) == false
			   )
			{
				Window_Popup.Show(new LocString("Localization_Computer", "[COMP_DELIVERY_NOSPACE]"), buy);
			}
			else
			{
				buy();
			}
		}

		private void do_SetScreenActive(GameObject screen)
		{
			// Screens are compared by reference, so only the panel passed in stays active.
			buy_screen.SetActive(buy_screen == screen);
			cart_screen.SetActive(cart_screen == screen);
			done_Screen.SetActive(done_Screen == screen);
		}

		private void do_UpdateCart()
		{
			int totalCost = get_TotalCosts(out int _, out int _, out int _, out int totalDiscount);
			buy_cartSizeText.text = cart_Listings.Count.ToString();
			buy_cartSizeCircle.SetActive(cart_Listings.Count > 0);

			cart_DiscountObject.SetActive(totalDiscount > 0);
			cart_DiscountText.text = MoneyUI.Do_FormatMoney(totalDiscount);

			cart_totalCostText.text = MoneyUI.Do_FormatMoney(totalCost);

			// VAT at 21 percent worked out from the total; the true flag says that the total
			// includes it.
			int vat = VAT.Get_VAT(totalCost, VatType.TwentyOne, true, out int _);
			cart_vatAmountText.text = MoneyUI.Do_FormatMoney(vat);

			// Buying needs a non-empty cart and the delivery service unlock.
			cart_buyButton.Do_SetInputEnabled(cart_Listings.Count > 0 && QuestManager.Instance.Get_HasUnlock(UnlockType.Service_Delivery));

			// Each buy listing counts the cart rows with its own type and amount, so three hay
			// rows of one size make that listing show 3.
			foreach (Computer_Deliveries_BuyListing listing in buy_listings)
			{
				int count = 0;
				foreach (Computer_Deliveries_CartListing cartListing in cart_Listings)
				{
					if (cartListing.type == listing.Type && cartListing.amount == listing.Amount)
						count++;
				}
				listing.Do_CountInCart(count);
			}
		}

		private void on_SpeedDeliveryToggled(bool isOn)
		{
			cart_SpeedDeliveryListing.SetActive(isOn);
			do_UpdateCart();
		}

		private void on_AddToCart(StorageType type, int amount, int price, int discount)
		{
			if (cart_Listings.Count >= speedDeliveryCost)
				return;

			var listing = Instantiate(cart_ListingPrefab, cart_ListingLayout.RectTransform);
			cart_Listings.Add(listing);
			listing.Do_SetListing(type, amount, price, discount, on_RemoveFromCart);

			// The buttons parent is moved to the end so it stays after the newly added row.
			cart_buttonsParent.SetAsLastSibling();

			cart_ListingLayout.BuildLayout();
			do_UpdateCart();
		}

		private void on_RemoveFromCart(Computer_Deliveries_CartListing listing)
		{
			int index = cart_Listings.IndexOf(listing);
			cart_Listings.RemoveAt(index);
			listing.gameObject.SetActive(false);
			Destroy(listing.gameObject);
			do_UpdateCart();
		}

		private void on_FilterToggled(bool isSelected)
		{
			do_SetFilters();
		}

		/// <summary>
		/// This is static so each buy listing can ask for it. It returns 0.8, a 20 percent cut,
		/// once the delivery discount unlock is gained, and 1 otherwise.
		/// </summary>
		public static float Get_DiscountMultiplier()
		{
			if (QuestManager.Instance.Get_HasUnlock(UnlockType.Service_Delivery_Discount) == false)
				return 1f;

			return 0.8f;
		}
	}
}
