/*
 * One buy option for a fixed type and amount. It prices itself when it is set up and shows the
 * discounted price. On a press it hands the type, amount, discounted price and saved discount to
 * the callback it was given. Do_CountInCart shows how many matching rows are in the cart.
 */
using System;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using static MH_UI.UIManager;

namespace SELTAVEL
{
	public class Computer_Deliveries_BuyListing : MonoBehaviour
	{
		[SerializeField] private MH_Button button;
		[SerializeField] private TextMeshProUGUI priceText;
		[SerializeField] private TextMeshProUGUI titleText;
		[SerializeField] private TextMeshProUGUI amountText;
		[SerializeField] private GameObject isInCartObject;
		[SerializeField] private TextMeshProUGUI cartCountText;
		[SerializeField] private StorageType type;
		[SerializeField] private int amount;
		[SerializeField] private float bulkPriceMultiplier;
		private int fullPrice;
		private int discountedPrice;

		private Action<StorageType, int, int, int> onPressed;

		private float basePrice
		{
			get 
			{
				// Any type other than hay is priced and titled as straw.
				if (type == StorageType.Hay)
					return basePriceHay;
				else
					return basePriceStraw;
			}
		}

		private string typeText
		{
			get 
			{
				if (type == StorageType.Hay)
					return "Hooi";
				else
					return "Stro";
			}
		}

		public StorageType Type => type;
		public int Amount => amount;

		private const float basePriceHay = 0.142f;
		private const float basePriceStraw = 0.13f;

		private void Awake()
		{
			button.onButtonPressed.AddListener(on_ButtonPressed);
		}

		public void Do_SetListing(Action<StorageType, int, int, int> onPressed)
		{
			float eventMultiplier = EventManager.Instance.Get_ActiveEventMultiplier(type);
			float discountMultiplier = Computer_Deliveries.Get_DiscountMultiplier();

			// The full price is the per-kg base price times the amount and the bulk and event
			// multipliers, rounded. For example, 500 kg of hay at 0.142 with both multipliers at 1
			// gives 71, and the 0.8 discount makes 56.8, which rounds to 57.
			fullPrice = Mathf.RoundToInt(basePrice * amount * bulkPriceMultiplier * eventMultiplier);
			discountedPrice = Mathf.RoundToInt(fullPrice * discountMultiplier);

			priceText.text = $"{discountedPrice}";
			titleText.text = typeText;
			amountText.text = $"{amount} kg";

			this.onPressed = onPressed;
		}

		public void Do_CountInCart(int count)
		{
			cartCountText.text = count.ToString();
			isInCartObject.SetActive(count > 0);
		}

		private void on_ButtonPressed()
		{
			// The discount sent is the gap between the two rounded prices, which is 14 in the
			// example above.
			onPressed?.Invoke(type, amount, discountedPrice, fullPrice - discountedPrice);
		}
	}
}
