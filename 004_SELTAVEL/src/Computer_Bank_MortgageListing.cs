/*
 * Shows one mortgage in one of three panels, chosen by its phase: open, repaying or closed.
 * Do_SetMortgage switches on MortgagePhase and hands the mortgage to a private setter. Each setter
 * turns its own panel on and the other two off, then fills that panel's texts and bar from the
 * mortgage. Money goes through MoneyUI.Do_FormatMoney and day numbers through GameDate.Get_String.
 * A phase outside the three cases only logs an error and leaves the panels as they were.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace SELTAVEL
{
	public class Computer_Bank_MortgageListing : MonoBehaviour
	{
		[Header("Open")]
		[SerializeField] private GameObject openBase;
		[SerializeField] private TextMeshProUGUI openTotalText;
		[SerializeField] private TextMeshProUGUI openSpentText;
		[SerializeField] private TextMeshProUGUI openAvailableText;
		[SerializeField] private Image openAvailableBar;
		[SerializeField] private TextMeshProUGUI openEndDateText;
		[SerializeField] private TextMeshProUGUI openInterestRateText;
		[SerializeField] private TextMeshProUGUI openAnnuityText;
		[Header("Repaying")]
		[SerializeField] private GameObject repayingBase;
		[SerializeField] private TextMeshProUGUI repayingAnnuityText;
		[SerializeField] private TextMeshProUGUI repayingDebtText;
		[SerializeField] private TextMeshProUGUI repayingPayedOffText;
		[SerializeField] private Image repayingDebtBar;
		[SerializeField] private TextMeshProUGUI repayingOriginalDebtText;
		[SerializeField] private TextMeshProUGUI repayingStartText;
		[SerializeField] private TextMeshProUGUI repayingEndText;
		[SerializeField] private TextMeshProUGUI repayingInterestRateText;
		[Header("Closed")]
		[SerializeField] private GameObject closedBase;
		[SerializeField] private TextMeshProUGUI closedDebtText;
		[SerializeField] private TextMeshProUGUI closedDateText;

		/// <summary>
		/// Nothing here refreshes by itself, so call this again whenever the mortgage changes. It
		/// is virtual, so a subclass can change how a mortgage is routed.
		/// </summary>
		public virtual void Do_SetMortgage(Mortgage mortgage)
		{
			switch (mortgage.MortgagePhase)
			{
				case MortgagePhase.Open:
					do_SetOpen(mortgage);
					break;
				case MortgagePhase.Repaying:
					do_SetRepaying(mortgage);
					break;
				case MortgagePhase.Closed:
					do_SetClosed(mortgage);
					break;
				default:
					Debug.LogError(mortgage.MortgagePhase);
					break;
			}
		}

		private void do_SetOpen(Mortgage mortgage)
		{
			// After each setter exactly one base is active, so a listing reused for a mortgage in
			// another phase hides its old panel.
			openBase.SetActive(true);
			repayingBase.SetActive(false);
			closedBase.SetActive(false);

			openTotalText.text = MoneyUI.Do_FormatMoney(mortgage.AmountTotal);
			openSpentText.text = MoneyUI.Do_FormatMoney(mortgage.AmountUsed);

			// The bar shows the unspent share: a total of 1000 with 250 used leaves 750 and a fill
			// of 0.75.
			int amountAvailable = mortgage.AmountTotal - mortgage.AmountUsed;
			openAvailableText.text = MoneyUI.Do_FormatMoney(amountAvailable);
			openAvailableBar.fillAmount = (float)amountAvailable / mortgage.AmountTotal;

			// The end of the open period is counted in days: the start day plus the open weeks
			// times the days per week.
			GameDate endDate = new GameDate(mortgage.StartDay + (mortgage.OpenPeriodInWeeks * GameDate.daysInWeek));
			openEndDateText.text = endDate.Get_String();

			openInterestRateText.text = mortgage.InterestPerYear.Get_PercentageString(true);
			// This previews the weekly payment on what has been spent so far. It spreads that
			// amount over the payment period at the yearly rate converted to a weekly one.
			int annuity = Mortgage.Get_WeekAnnuity(Mortgage.Get_WeeklyInterest(mortgage.InterestPerYear), mortgage.PaymentPeriodInWeeks, mortgage.AmountUsed);
			openAnnuityText.text = MoneyUI.Do_FormatMoney(annuity);
		}

		private void do_SetRepaying(Mortgage mortgage)
		{
			openBase.SetActive(false);
			repayingBase.SetActive(true);
			closedBase.SetActive(false);

			repayingAnnuityText.text = MoneyUI.Do_FormatMoney(mortgage.Get_WeekAnnuity());
			repayingDebtText.text = MoneyUI.Do_FormatMoney(mortgage.AmountToRepay);
			repayingPayedOffText.text = MoneyUI.Do_FormatMoney(mortgage.AmountTotal - mortgage.AmountToRepay);
			// The bar shows the debt still owed, not the paid part: a total of 1000 with 400 left
			// gives 600 paid off and a fill of 0.4.
			repayingDebtBar.fillAmount = (float)mortgage.AmountToRepay / mortgage.AmountTotal;

			repayingOriginalDebtText.text = MoneyUI.Do_FormatMoney(mortgage.AmountTotal);

			GameDate paymentStart = new GameDate(mortgage.PaymentStartDay);
			repayingStartText.text = paymentStart.Get_String();
			// The end day follows the same rule as the open end date, counted from the payment
			// start day.
			GameDate paymentEnd = new GameDate(mortgage.PaymentStartDay + (mortgage.PaymentPeriodInWeeks * GameDate.daysInWeek));
			repayingEndText.text = paymentEnd.Get_String();

			repayingInterestRateText.text = mortgage.InterestPerYear.Get_PercentageString(true);
		}

		private void do_SetClosed(Mortgage mortgage)
		{
			openBase.SetActive(false);
			repayingBase.SetActive(false);
			closedBase.SetActive(true);

			// A closed listing shows the original total and the day it was paid off.
			closedDebtText.text = MoneyUI.Do_FormatMoney(mortgage.AmountTotal);

			GameDate date = new GameDate(mortgage.PayedOffOnDay);
			closedDateText.text = date.Get_String();
		}
	}
}
