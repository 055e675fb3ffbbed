/*
 * Stable window: shows capacity and occupancy, lets the player set the daily box rent with a
 * slider, and books horse care. Every slider move writes the rent to the stable, updates the VAT
 * split, and colours the slider against the stable's RentColorRanges. Care buttons open a horse
 * selection window, charge the total cost, and schedule a hoofsmith or doctor visit for the next
 * day.
 */
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
	public class Window_Stable : Window_Building
	{
		[Header("Stable")]
		[SerializeField] TextMeshProUGUI maxCapacityText;
		[SerializeField] TextMeshProUGUI occupiedText;
		[SerializeField] Slider rentSlider;
		[SerializeField] TextMeshProUGUI sliderValueText;
		[SerializeField] TextMeshProUGUI sliderOldValueText;
		[SerializeField] TextMeshProUGUI vatAmountText;
		[SerializeField] TextMeshProUGUI excVatTextText;
		[SerializeField] Image sliderFillImage;
		[SerializeField] Image sliderImage;
		[SerializeField] Color[] sliderFeedbackColors;
		[SerializeField] MH_Button hoofsmithButton;
		[SerializeField] MH_Button dentistButton;
		[SerializeField] MH_Button dewormingButton;

		/// <summary>
		/// The rent when the window opened; the old-value label is shown only while the slider
		/// differs from it.
		/// </summary>
		int oldRent;

		Instance_Stable stable;

		protected override void Awake()
		{
			base.Awake();

			rentSlider.onValueChanged.AddListener(on_RentSlider);
			hoofsmithButton.onButtonPressed.AddListener(() => on_CareButton(HorseCareType.HoofSmith));
			dentistButton.onButtonPressed.AddListener(() => on_CareButton(HorseCareType.Dentist));
			dewormingButton.onButtonPressed.AddListener(() => on_CareButton(HorseCareType.Deworming));
		}

		public void Do_SetWindow(Instance_Stable stable)
		{
			base.Do_SetWindow(stable);
			// Must be set before the slider is touched, because on_RentSlider writes to this
			// stable.
			this.stable = stable;

			// The stable can only be destroyed when it has no horses.
			destroyButton.Do_SetInputEnabled(stable.Get_HorseCount() == 0, true);
			
			maxCapacityText.text = stable.Get_MaxHorseCount().ToString();
			occupiedText.text = stable.Get_HorseCount().ToString();

			oldRent = stable.BoxDailyRent;

			// Unity's Slider raises onValueChanged only when the value actually changes, so the
			// explicit call below makes sure the labels refresh even if it does not.
			rentSlider.value = oldRent;
			sliderOldValueText.text = MoneyUI.Do_FormatMoney(oldRent, true);
			on_RentSlider(stable.BoxDailyRent);
		}

		/// <summary>
		/// Books the hoofsmith or the doctor for the next day, for the horses picked in the selection window (by
		/// default those whose timer asks for this care). The price the window shows is paid on booking.
		/// </summary>
		private async void on_CareButton(HorseCareType careType)
		{
			IEnumerable<ID> horses = await Singleton<WindowManager>.Instance.Do_AddWindow<Window_HorseCareSelection>().Do_SetWindow(careType, null);
			// Stops without charging anything when the selection window returns null.
			if (horses == null)
				return;

			int cost = Window_HorseCareSelection.Get_TotalCosts(careType, horses.Count());
			// If the payment fails, a no-money popup is shown and no visit is scheduled.
			if (!FinanceManager.Instance.Do_SubtractMoney(cost, FinancialHistoryType.Exp_Doctor))
			{
				Window_Popup.Show(new LocString("Localization", "[NOMONEY]"), false);
				return;
			}

			// The visit is always booked for the day after the current one.
			int day = TimeManager.Instance.CurrentDay + 1;
			if (careType == HorseCareType.HoofSmith)
				ScheduleManager_Hoofsmith.Instance.Do_ScheduleVisit(new ScheduleData_Hoofsmith(day, horses));
			else
				ScheduleManager_Doctor.Instance.Do_ScheduleVisit(new ScheduleData_Doctor(day, careType, horses));
		}

		private void on_RentSlider(float value)
		{
			int roundedValue = Mathf.RoundToInt(value);
			sliderValueText.text = MoneyUI.Do_FormatMoney(roundedValue, true);

			stable.Do_SetDailyRent(roundedValue);

			sliderOldValueText.gameObject.SetActive(roundedValue != oldRent);

			int vat, exVAT;
			// VAT is taken from the rounded rent using the pension income type; the amount without
			// VAT is returned through exVAT.
			vat = VAT.Get_VAT(roundedValue, VAT.Get_Type(FinancialHistoryType.Inc_Rec_Pension), true, out exVAT);
			vatAmountText.text = MoneyUI.Do_FormatMoney(vat, true);
			excVatTextText.text = MoneyUI.Do_FormatMoney(exVAT, true);
			

			//Sets slider color
			Vector3Int colorsRanges = stable.RentColorRanges;
			// Each colour band blends over the 5 units below its threshold. With x = 20, rents of
			// 15 to 20 move from colour 0 to colour 1. The band is chosen from the rounded value,
			// but the blend uses the raw slider value, and the array needs at least four colours.
			int range = 5;
			Color col;
			if(roundedValue < colorsRanges.x)
			{
				col = MHUtils.FrankMath.Remap(colorsRanges.x - range, colorsRanges.x, sliderFeedbackColors[0], sliderFeedbackColors[1], value);
			}
			else if(roundedValue < colorsRanges.y)
			{
				col = MHUtils.FrankMath.Remap(colorsRanges.y - range, colorsRanges.y, sliderFeedbackColors[1], sliderFeedbackColors[2], value);
			}
			else
			{
				col = MHUtils.FrankMath.Remap(colorsRanges.z - range, colorsRanges.z, sliderFeedbackColors[2], sliderFeedbackColors[3], value);
			}
			
			sliderFillImage.color = col;
			// The slider background is the fill colour darkened to 80% and made fully opaque.
			col *= .8f;
			col.a = 1f;
			sliderImage.color = col;
		}
	}
}
