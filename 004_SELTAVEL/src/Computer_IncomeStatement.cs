using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The financials screen: income, expenses and result of the last week, a graph of the daily
	/// result and a chart of the amount per history type.
	/// </summary>
	public class Computer_IncomeStatement : Computer_Screen
	{
		private const int statementDays = GameDate.daysInWeek;

		[Header("Income statement")]
		[SerializeField] private TextMeshProUGUI incomeText;
		[SerializeField] private TextMeshProUGUI expensesText;
		[SerializeField] private TextMeshProUGUI resultText;
		[SerializeField] private Graph resultGraph;
		[SerializeField] private Chart typeChart;

		protected override void on_BeforeShow()
		{
			base.on_BeforeShow();

			int today = TimeManager.Instance.CurrentDay;
			int fromDay = Mathf.Max(0, today - statementDays + 1);
			// Today is included, so the range ends the day after.
			Get_IncomeStatement(new GameDate(fromDay), new GameDate(today + 1), out Dictionary<FinancialHistoryType, int> amountPerType,
				out int inc, out int exp, out int _, out int _);

			incomeText.text = MoneyUI.Do_FormatMoney(inc);
			expensesText.text = MoneyUI.Do_FormatMoney(-exp);
			resultText.text = MoneyUI.Do_FormatMoney(inc - exp);

			do_SetGraph(fromDay, today);

			List<(float, string)> bars = new List<(float, string)>();
			foreach (KeyValuePair<FinancialHistoryType, int> pair in amountPerType)
			{
				bars.Add((pair.Value, pair.Key.ToString()));
			}
			typeChart.Do_SetValues(bars.ToArray());
		}

		/// <summary>
		/// The daily result (income minus expenses) of each day from fromDay to today; a graph
		/// needs two points, so a single day leaves it empty.
		/// </summary>
		private void do_SetGraph(int fromDay, int today)
		{
			if (today <= fromDay)
			{
				resultGraph.Do_EmptyData();
				return;
			}

			(int value, int day)[] values = new (int value, int day)[today - fromDay + 1];
			for (int i = 0; i < values.Length; i++)
			{
				values[i].day = fromDay + i;
			}
			foreach (FinancialHistory h in FinanceManager.Instance.Get_FinancialHistory())
			{
				if (h.Day >= fromDay && h.Day <= today)
				{
					values[h.Day - fromDay].value += h.SignedAmount;
				}
			}
			resultGraph.Do_SetData(values);
		}

		/// <summary>
		/// Sums the history from the day of 'from' up to, not including, the day of 'to'. The
		/// amounts per type are positive; inc and exp are all income and all expenses, rec the
		/// recurring expenses (wages, energy, insurance, feed, mortgage...) and pay the recurring
		/// income that customers pay (boarding, riders).
		/// </summary>
		public static void Get_IncomeStatement(GameDate from, GameDate to, out Dictionary<FinancialHistoryType, int> amountPerType,
			out int inc, out int exp, out int rec, out int pay)
		{
			amountPerType = new Dictionary<FinancialHistoryType, int>();
			inc = 0;
			exp = 0;
			rec = 0;
			pay = 0;

			foreach (FinancialHistory h in FinanceManager.Instance.Get_FinancialHistory())
			{
				if (h.Day < from.TotalDays || h.Day >= to.TotalDays)
					continue;

				amountPerType.TryGetValue(h.Type, out int amount);
				amountPerType[h.Type] = amount + h.Amount;

				if (h.IsIncome)
				{
					inc += h.Amount;
					if (h.IsRecurring) pay += h.Amount;
				}
				else
				{
					exp += h.Amount;
					if (h.IsRecurring) rec += h.Amount;
				}
			}
		}
	}
}
