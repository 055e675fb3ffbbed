using System.Collections.Generic;
using System.Linq;
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The bank: lists the mortgages, current ones first and then the closed ones, and, once the
	/// mortgage unlock is owned, takes a new mortgage at the current interest. Purchases then draw
	/// on it through the mortgage slider.
	/// </summary>
	public class Computer_Bank : Computer_Screen
	{
		[Header("Bank")]
		[SerializeField] private SimpleLayout mainLayout;
		[SerializeField] private GameObject noMortgagesObject;
		[SerializeField] private Computer_Bank_MortgageListing mortgageListingPrefab;
		[SerializeField] private SimpleLayout mortgageListingLayout;
		[Header("New mortgage")]
		[SerializeField] private GameObject newMortgageBlocker;
		[SerializeField] private TextMeshProUGUI newMortgageAmountText;
		[SerializeField] private TextMeshProUGUI newMortgageInterestText;
		[SerializeField] private MH_Button newMortgageButton;
		[SerializeField] private int newMortgageAmount;
		[SerializeField] private int openPeriodInWeeks;
		[SerializeField] private int paymentPeriodInWeeks;
		private List<Computer_Bank_MortgageListing> mortgageListings = new List<Computer_Bank_MortgageListing>();

		protected override void Awake()
		{
			base.Awake();

			newMortgageButton.onButtonPressed.AddListener(on_NewMortgageButton);
		}

		private void do_SetBank()
		{
			newMortgageBlocker.SetActive(QuestManager.Instance.Get_HasUnlock(UnlockType.Financial_Mortgage) == false);
			newMortgageAmountText.text = MoneyUI.Do_FormatMoney(newMortgageAmount);
			newMortgageInterestText.text = FinanceManager.Instance.Get_NewMortgageInterest().Get_PercentageString(true);
			// Also false without the unlock, or within a week of the last mortgage.
			newMortgageButton.Do_SetInputEnabled(FinanceManager.Instance.Get_CanGetNewMortgage());

			List<Mortgage> mortgages = FinanceManager.Instance.Get_Mortgages().Concat(FinanceManager.Instance.Get_OldMortgages()).ToList();
			Recycler.MatchCount(mortgages.Count, ref mortgageListings, mortgageListingPrefab, mortgageListingLayout.RectTransform);
			for (int i = 0; i < mortgages.Count; i++)
			{
				mortgageListings[i].Do_SetMortgage(mortgages[i]);
			}

			noMortgagesObject.SetActive(mortgages.Count == 0);
			mortgageListingLayout.BuildLayout();
			mainLayout.BuildLayout();
		}

		private void on_NewMortgageButton()
		{
			if (FinanceManager.Instance.Get_CanGetNewMortgage() == false)
				return;

			FinanceManager.Instance.Do_AddNewMortgage(new Mortgage(TimeManager.Instance.CurrentDay, newMortgageAmount,
				FinanceManager.Instance.Get_NewMortgageInterest(), openPeriodInWeeks, paymentPeriodInWeeks));
			do_SetBank();
		}

		protected override void on_BeforeShow()
		{
			base.on_BeforeShow();
			do_SetBank();
		}
	}
}
