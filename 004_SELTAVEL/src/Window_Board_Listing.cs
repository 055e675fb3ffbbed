/*
 * Displays one horse offer with its name, avatar, productivity and price after the cost
 * multiplier, with the avatar frame tilted at random between -5 and 5 degrees. When pressed, it
 * reports the horse's ID through a callback.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
	public class Window_Board_Listing : MonoBehaviour
	{
		[SerializeField]
		private Image			avatarImage;
		[SerializeField]
		private Sprite[]		horseAvatars;
		[SerializeField]
		private RectTransform	avatarFrameRectT;
		[SerializeField]
		private TMPro.TextMeshProUGUI	nameText;
		[SerializeField]
		private TMPro.TextMeshProUGUI	productivityText;
		[SerializeField]
		private TMPro.TextMeshProUGUI	moneyText;
		[SerializeField]
		private MH_Button		selectButton;

		/// <summary>
		/// Only the ID is kept; the receiver looks the horse up again from it.
		/// </summary>
		private ID				dataID;
		private System.Action<ID>		onSelect;


		private void	Awake()
		{
			selectButton.onButtonPressed.AddListener(on_SelectButton);
		}

		public void		Do_SetHorseListing(HorseData_Available horse, float horseCostMultiplier, System.Action<ID> onSelect)
		{
			this.onSelect = onSelect;

			this.dataID = horse.Get_ID();

			// set text
			nameText.text = horse.Name;
			avatarImage.sprite = horseAvatars[horse.Variant];
			productivityText.text = horse.BaseProductivity.ToString();
			// The price is rounded the same way as the purchase cost in Window_Board, so the shown
			// price matches the one charged.
			moneyText.text = Mathf.RoundToInt(horse.Price * horseCostMultiplier).ToString();

			// set avatar rotation
			avatarFrameRectT.localEulerAngles = new Vector3(0, 0, Random.Range(-5f, 5f));
		}

		private void	on_SelectButton()
		{
			this.onSelect?.Invoke(dataID);
		}
	}
}
