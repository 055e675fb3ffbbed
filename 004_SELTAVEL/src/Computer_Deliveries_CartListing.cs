using System;
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// One row of the deliveries cart: what was added, its discounted price and the saving, with
	/// a button that hands the row back for removal.
	/// </summary>
	public class Computer_Deliveries_CartListing : MonoBehaviour
	{
		[SerializeField] private MH_Button removeButton;
		[SerializeField] private TextMeshProUGUI titleText;
		[SerializeField] private TextMeshProUGUI amountText;
		[SerializeField] private TextMeshProUGUI priceText;

		public StorageType type;
		public int amount;
		public int price;
		public int discount;

		private Action<Computer_Deliveries_CartListing> onRemove;

		private void Awake()
		{
			removeButton.onButtonPressed.AddListener(on_RemoveButton);
		}

		public void Do_SetListing(StorageType type, int amount, int price, int discount, Action<Computer_Deliveries_CartListing> onRemove)
		{
			this.type = type;
			this.amount = amount;
			this.price = price;
			this.discount = discount;
			this.onRemove = onRemove;

			titleText.text = type == StorageType.Hay ? "Hooi" : "Stro";
			amountText.text = $"{amount} kg";
			priceText.text = MoneyUI.Do_FormatMoney(price);
		}

		private void on_RemoveButton()
		{
			onRemove?.Invoke(this);
		}
	}
}
