/*
 * Tracks the player's cash balance, a dated log of money movements, running VAT totals and two
 * mortgage lists (open and closed), and persists them in save files. Cash changes go through
 * do_AddMoney and do_SubtractMoney. These clamp the int balance, append a (day, amount, type)
 * triple to the history, raise onMoneyChange, show a popup and sound, and add the VAT share to the
 * collected or paid total. From day 1 on, each start of day settles mortgages; day-of-week 0 also
 * charges wages and building costs, and day-of-month 0 settles VAT. Each end of day moves the
 * new-mortgage interest rate up or down.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL {
	public class FinanceManager : MHUtils.Singleton<FinanceManager>, IStartOfDay, IEndOfDay {
		public const string dataKey = "finances";
		/// <summary>
		/// Save key for closed mortgages; open mortgages are read under "mortgage" and written
		/// without an explicit key.
		/// </summary>
		private const string oldMortgageKey = "mortgage_old";

		private SavableInt money			= new SavableInt("money");
		/// <summary>
		/// Each entry packs x = day, y = a positive amount and z = the FinancialHistoryType cast to
		/// int, so whether money came in or went out is known from the type, not the sign.
		/// </summary>
		private SavableList_Vector3Int financialHistory = new SavableList_Vector3Int("history");

		private SavableBool canAddNewMortgage = new SavableBool("mortgage_canrenew", false);
		/// <summary>
		/// Mapped to a 10 to 50 percent rate by Get_NewMortgageInterest and moved each end of day
		/// by do_SetNewInterest.
		/// </summary>
		private SavablePercentage newMortgageInterest = new SavablePercentage("mortgage_interest", 0.4f);
		private SavableBool isMortgageInterestGoingUp = new SavableBool("mortgage_interestdirection", true);

		private SavableInt collectedVAT		= new SavableInt("collected_vat");
		private SavableInt payedVAT			= new SavableInt("payed_vat");

		private List<Mortgage> mortgages	= new List<Mortgage>();
		private List<Mortgage> oldMortgages = new List<Mortgage>();

		/// <summary>
		/// Static event fired with the new balance after every add or subtract and after loading.
		/// </summary>
		public static UnityEvent<int> onMoneyChange { get; private set; } = new UnityEvent<int>();

		public int Money		{ get { return money.value; } }
		public int CollectedVAT	{ get { return collectedVAT.value; } }
		public int PayedVAT		{ get { return payedVAT.value; } }

		/// <summary>
		/// Reads the savable fields first, tells listeners the loaded balance, then replaces both
		/// mortgage lists with the ones read from the file.
		/// </summary>
		public void Do_ReadData (SaveFile saveFile) {
			ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
			onMoneyChange?.Invoke(money.value);

			this.mortgages = ReadWriteUtility.Do_ReadData<Mortgage>("mortgage", saveFile).ToList();
			this.oldMortgages = ReadWriteUtility.Do_ReadData<Mortgage>(oldMortgageKey, saveFile).ToList();
		}

		public void Do_WriteData (SaveFile saveFile) {
			ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
			ReadWriteUtility.Do_WriteData<Mortgage>(mortgages, saveFile);
			ReadWriteUtility.Do_WriteData<Mortgage>(oldMortgages, oldMortgageKey, saveFile);
		}

		/// <summary>
		/// Linear mapping with Mathf.Lerp, which clamps its factor to 0..1: a value of 0.4 gives 10
		/// + 40 * 0.4 = 26 percent, 0 gives 10 and 1 gives 50.
		/// </summary>
		public Percentage Get_NewMortgageInterest () {
			return new Percentage(Mathf.RoundToInt(Mathf.Lerp(
				10f, 50f, newMortgageInterest.PercentageValue)));
		}

		public void On_StartOfDay (int day) {
			// Ignoring start of game as final values are not yet set.
			if (day == 0) { return; }

			// Mortgages are settled every day after day 0, before the weekly and monthly checks.
			do_PayMortgages();

			GameDate d = TimeManager.Instance.CurrentDate;
			if (d.Get_DayOfWeek() == 0)	{ 
				do_PayWeeklyWages(day);
				do_PayWeeklyCosts(day);

				do_CheckIncomeStatement(day);
			}
			if (d.Get_DayOfMonth() == 0) {
				Do_SettleVAT();
			}
		}

		public void On_EndOfDay(int day) {
			do_SetNewInterest();
		}

		private void do_SetNewInterest() {
			// Seeding with the current day means the same day gives the same flip roll and the
			// same delta.
			System.Random rand = new System.Random(TimeManager.Instance.CurrentDay);
			// Next(0, 20) returns 0..19, so the direction of drift flips with a 1 in 20 chance
			// each day.
			if (rand.Next(0, 20) == 8) {
				isMortgageInterestGoingUp.BoolValue = !isMortgageInterestGoingUp.BoolValue;
			}

			// A step of 0..29, negated when the trend is downward.
			int delta = rand.Next(0, 30);
			if (!isMortgageInterestGoingUp.BoolValue) {
				delta = -delta;
			}

			this.newMortgageInterest.PointsValue += delta;
		}

		/// <summary>
		/// Totals the week's wages for every hired employee and charges them as one forced payment,
		/// which can take the balance below zero.
		/// </summary>
		private void do_PayWeeklyWages (int day) {
			int toPay = 0;
			int daysWorked = 0;

			IEnumerable<EmployeeData_Hired> hired = EmployeeManager.Instance.Get_EmployeesHired();
			foreach (EmployeeData_Hired h in hired) {
				daysWorked = TimeManager.Instance.CurrentDay - h.HiredOnDay;

				// Recent hires are paid pro rata and rounded up: a weekly salary of 700 after 3
				// days gives ceil(100 * 3) = 300.
				if (daysWorked < 7) {
					toPay += Mathf.CeilToInt((h.WeeklySalary / 7f) * daysWorked);
				} else {
					toPay += h.WeeklySalary;
				}
			}

			// With nothing due, for example with no employees, nothing is logged, charged or
			// notified.
			if (toPay == 0) { return; }

			Analytics.Do_LogPayWages(toPay, hired.Count());

			FinanceManager.Instance.Do_ForceSubtractMoney(toPay, day, FinancialHistoryType.Exp_Rec_Wage);
			NotificationManager.Instance.Do_AddNotification(new Notification(
				TimeManager.Instance.CurrentDay, NotificationType.Info, new LocString(
					"Localization_Events", "[FINANCE_PAYED_WAGES]", new string[] { 
						MoneyUI.Do_FormatMoney(toPay, true) })));
		}

		/// <summary>
		/// Adds up each building's energy and insurance costs from its database entry, then charges
		/// each total separately so each gets its own history type and notification.
		/// </summary>
		private void do_PayWeeklyCosts (int day) {
			IEnumerable<Instance_Building> buildings = BuildingManager.Instance.Get_Instances();

			int toPayEnergy = 0;
			int toPayInsurance = 0;

			BuildingDataEntry entry;
			foreach (Instance_Building i in buildings) {
				entry = BuildingDatabase.Get_Entry(i.TypeID);
				
				toPayEnergy += entry.energyCosts;
				toPayInsurance += entry.insuranceCosts;
			}

			if (toPayEnergy != 0) {
				Analytics.Do_LogPayEnergyCosts(toPayEnergy);

				FinanceManager.Instance.Do_ForceSubtractMoney(toPayEnergy, day, FinancialHistoryType.Exp_Rec_Energy);
				NotificationManager.Instance.Do_AddNotification(new Notification(
					TimeManager.Instance.CurrentDay, NotificationType.Info, new LocString(
						"Localization_Events", "[FINANCE_PAYED_POWER]", new string[] { 
							MoneyUI.Do_FormatMoney(toPayEnergy, true) })));
			}
			if (toPayInsurance != 0) {
				Analytics.Do_LogPayInsuranceCosts(toPayInsurance);

				FinanceManager.Instance.Do_ForceSubtractMoney(toPayInsurance, day, FinancialHistoryType.Exp_Rec_Insurance);
				NotificationManager.Instance.Do_AddNotification(new Notification(
					TimeManager.Instance.CurrentDay, NotificationType.Info, new LocString(
						"Localization_Events", "[FINANCE_PAYED_INSURANCE]", new string[] {
							MoneyUI.Do_FormatMoney(toPayInsurance, true) })));
			}
		}

		private void do_CheckIncomeStatement(int day) {
			Dictionary<FinancialHistoryType, int> amountPerType;
			Computer_IncomeStatement.Get_IncomeStatement(
				new GameDate(day - 7), new GameDate(day), out amountPerType,
				out int inc, out int exp, out int rec, out int pay);

			if (inc > rec) {
				int perc = Mathf.RoundToInt(((float)inc / rec) * 100f);
			}
		}

		/// <summary>
		/// Money produced by stables and fields that has not been collected yet; it is not part of
		/// the balance.
		/// </summary>
		public int Get_UnclaimedMoney () {
			int value = 0;
			foreach(Instance_Stable s in BuildingManager.Instance.Get_Buildings<Instance_Stable>()) {
				value += s.Get_UnclaimedMoney();
			}
			foreach(Instance_Field f in BuildingManager.Instance.Get_Buildings<Instance_Field>()) {
				value += f.Get_UnclaimedMoney();
			}
			return value;
		}

		public bool Get_HasEnoughMoney (int amount) {
			// Zero or negative amounts count as affordable; do_SubtractMoney then ignores them.
			return amount <= 0 || money.value >= amount;
		}

		public bool Do_AddMoney (int amount, FinancialHistoryType type) {
			int day = TimeManager.Instance.CurrentDay;
			return do_AddMoney(amount, day, type);
		}

		public bool Do_AddMoney (int amount, int day, FinancialHistoryType type) {
			return do_AddMoney(amount, day, type);
		}
		/// <summary>
		/// Checked variant: returns false and changes nothing when the balance is below amount.
		/// </summary>
		public bool Do_SubtractMoney (int amount, FinancialHistoryType type) {
			if (!Get_HasEnoughMoney(amount)) { return false; }
			Do_ForceSubtractMoney(amount, type);
			return true;
		}

		public bool Do_SubtractMoney (int amount, int day, FinancialHistoryType type) {
			if (!Get_HasEnoughMoney(amount)) { return false; }
			Do_ForceSubtractMoney(amount, day, type);
			return true;
		}

		/// <summary>
		/// Forced variants skip the balance check, so the balance can go negative.
		/// </summary>
		public void Do_ForceSubtractMoney(int amount, FinancialHistoryType type) {
			int day = TimeManager.Instance.CurrentDay;
			do_SubtractMoney(amount, true, day, type);
		}
		public void Do_ForceSubtractMoney (int amount, int day, FinancialHistoryType type) {
			do_SubtractMoney(amount, true, day, type);
		}

		/// <summary>
		/// Both totals are reset even when paid exceeds collected; in that case vatAmount is zero
		/// or negative and no money moves.
		/// </summary>
		public void Do_SettleVAT () {
			int vatAmount = collectedVAT.value - payedVAT.value;
			collectedVAT.value = 0;
			payedVAT.value = 0;

			do_SubtractMoney(vatAmount, true, TimeManager.Instance.CurrentDay, FinancialHistoryType.Exp_VAT);
		}

		/// <summary>
		/// Non-positive amounts are rejected before any change; a type of None changes the balance
		/// without adding a history entry.
		/// </summary>
		private bool do_AddMoney (int amount, int day, FinancialHistoryType type) {
			if (amount <= 0) { return false; }
			
			if (type != FinancialHistoryType.None) {
				financialHistory.value.Add(new Vector3Int(day, amount, (int)type));
			}

			// Compared against MaxValue - amount so the check itself cannot overflow; a balance
			// within amount of int.MaxValue is capped there.
			if (money.value > int.MaxValue - amount) {
				money.value = int.MaxValue;
			} else {
				money.value += amount;
			}

			onMoneyChange?.Invoke(money.value);
			MoneyUI.Instance.Do_AddPopup(amount, type);
			SoundEffects.Instance.Do_PlaySFX(SoundEffects.Type.MoneyInc);

			// The VAT share of the amount, chosen by the VAT category of the type, builds up until
			// the next monthly settlement.
			int vatPrice = VAT.Get_VAT(amount, VAT.Get_Type(type), true, out _);
			collectedVAT.value += vatPrice;

			return true;
		}

		/// <summary>
		/// The amount is stored positive in the history and shown as a negative popup.
		/// </summary>
		private bool do_SubtractMoney (int amount, bool force, int day, FinancialHistoryType type) {
			if(amount <= 0) { return false; }
			if(!force && money.value < amount) { return false; }

			if (type != FinancialHistoryType.None) {
				financialHistory.value.Add(new Vector3Int(day, amount, (int)type));
			}

			// Mirrors the overflow guard: a result that would pass int.MinValue is pinned at
			// int.MinValue.
			if (int.MinValue + amount > money.value) {
				money.value = int.MinValue;
			} else {
				money.value -= amount;
			}

			onMoneyChange?.Invoke(money.value);
			MoneyUI.Instance.Do_AddPopup(-amount, type);
			SoundEffects.Instance.Do_PlaySFX(SoundEffects.Type.MoneyExp);

			int vatPrice = VAT.Get_VAT(amount, VAT.Get_Type(type), true, out _);
			payedVAT.value += vatPrice;

			return true;
		}

		public int Get_MortgageCount () {
			return mortgages.Count;
		}

		public IEnumerable<Mortgage> Get_Mortgages () {
			// Returns a copy, so callers iterating it are unaffected when mortgages are removed
			// later.
			return mortgages.ToArray();
		}

		public IEnumerable<Mortgage> Get_OldMortgages () {
			return oldMortgages.ToArray();
		}

		/// <summary>
		/// Sums the original amounts of every mortgage in the open list, whatever its phase.
		/// </summary>
		public int Get_TotalMortgageValue () {
			int total = 0;
			foreach(Mortgage m in mortgages) {
				total += m.AmountTotal;
			}
			return total;
		}

		/// <summary>
		/// Only mortgages in the Open phase count, even if others still have AmountLeft.
		/// </summary>
		public int Get_TotalMortgageValueLeft () {
			int total = 0;
			foreach (Mortgage m in mortgages) {
				if (m.MortgagePhase == MortgagePhase.Open) {
					total += m.AmountLeft;
				}
			}
			return total;
		}

		public bool Get_HasMortgage (out int mortgageValueLeft) {
			mortgageValueLeft = Get_TotalMortgageValueLeft();
			return mortgageValueLeft != 0;
		}

		// Checks if you can atleast pay this amount, may not premoptivly pay all down
		public bool Get_HasMortgageAmount (int amount) {
			// Subtracts each mortgage's AmountLeft in turn: 500 against mortgages with 300 and 250
			// left reaches -50 on the second one and returns true.
			if (amount == 0) { return true; }
			foreach(Mortgage m in mortgages) {
				amount -= m.AmountLeft;
				if (amount <= 0) { return true; }
			}
			return false;
		}

		/// <summary>
		/// Needs the mortgage unlock and a count other than 15, and no mortgage may have started
		/// within the last seven days. On day 20, a mortgage from day 14 blocks a new one, but one
		/// from day 13 does not.
		/// </summary>
		public bool Get_CanGetNewMortgage () {
			if (QuestManager.Instance.Get_HasUnlock(UnlockType.Financial_Mortgage) == false) { return false; }

			if(mortgages.Count == 15) {
				return false;
			}
			if(mortgages.Count == 0) {
				return true;
			}

			int latest7Days = TimeManager.Instance.CurrentDay - 7;
			foreach(Mortgage m in mortgages) {
				if(m.StartDay > latest7Days) {
					return false;
				}
			}
			return true;
		}

		public void Do_AddNewMortgage(Mortgage mortgage) {
			mortgages.Add(mortgage);

			MHUtils.ActionToken token = null;
			MortgageUI.Instance.showMoneyTokens.Do_RefreshToken(ref token);
			token.Do_Return(6f);

			MortgageUI.Instance.Do_AddPopup(mortgage.AmountTotal);
		}

		public bool Do_PayWithMortgage (int amount, FinancialHistoryType type) {
			return Do_PayWithMortgage(amount, TimeManager.Instance.CurrentDay, type);
		}

		/// <summary>
		/// Draws the amount from Open mortgages in list order, emptying each one before moving on.
		/// For example, 400 against 300 and 250 left takes 300 from the first and 100 from the
		/// second. If open credit falls short, it fails without changes, and it never changes the
		/// cash balance.
		/// </summary>
		public bool Do_PayWithMortgage (int amount, int day, FinancialHistoryType type) {
			int startAmount = amount;
			int mortgageValueLeft = Get_TotalMortgageValueLeft();

			if (amount > mortgageValueLeft) { return false; }

			if (type != FinancialHistoryType.None) {
				financialHistory.value.Add(new Vector3Int(day, amount, (int)type));
			}

			foreach (Mortgage m in mortgages) {
				if(m.MortgagePhase == MortgagePhase.Open) {
					int left = m.AmountLeft;
					if (amount <= left) {
						m.Do_PayWithMortgage(amount);
						amount = 0;
						break;
					}
					
					m.Do_PayWithMortgage(left);
					amount -= left;
				}
			}

			// Logs an error if the open mortgages could not absorb the whole amount in the loop.
			if(amount != 0) {
				Debug.LogError("Amount should be zero here: " + amount);
			}

			MHUtils.ActionToken token = null;
			MortgageUI.Instance.showMoneyTokens.Do_RefreshToken(ref token);
			token.Do_Return(6f);

			MortgageUI.Instance.Do_AddPopup(-startAmount);
			
			return true;
		}

		private void do_PayMortgages () {
			// Iterates a copy because paid-off mortgages are removed from the list inside the
			// loop.
			Mortgage[] currMortgages = mortgages.ToArray();
			if(currMortgages.Length == 0) { return; }

			int accumulatedForcedPayment = 0;
			int accumulatedForcedInterest = 0;
			int accumulatedToRepay = 0;

			// This is the day of the week, not the absolute day, and is passed to each mortgage's
			// weekly payment logic.
			int day = TimeManager.Instance.CurrentDate.Get_DayOfWeek();
			foreach(Mortgage m in currMortgages) {
				m.Get_ShouldStartRepaying();

				m.Do_WeeklyPayments(day, out int p, out int i);
				accumulatedForcedPayment += p;
				accumulatedForcedInterest += i;
				accumulatedToRepay += m.AmountToRepay;

				// A mortgage that is repaying and has nothing left to repay is closed and moved to
				// oldMortgages, so it is saved under the old key.
				if (m.MortgagePhase == MortgagePhase.Repaying && m.AmountToRepay == 0) {
					m.Do_MarkAsClosed();
					mortgages.Remove(m);
					oldMortgages.Add(m);

					Analytics.Do_LogMortgagePaidOff(m.AmountTotal);
				}
			}

			// Payments and interest are charged as two forced subtractions; a total of zero is
			// ignored by do_SubtractMoney.
			Do_ForceSubtractMoney(accumulatedForcedPayment, TimeManager.Instance.CurrentDay, FinancialHistoryType.Exp_Rec_MortgagePayment);
			Do_ForceSubtractMoney(accumulatedForcedInterest, TimeManager.Instance.CurrentDay, FinancialHistoryType.Exp_Rec_MortgageInterest);

			Analytics.Do_LogMortgagePayment(accumulatedForcedPayment, accumulatedForcedInterest, accumulatedToRepay);
			do_CheckMortgageState();
		}

		private void do_CheckMortgageState () {
			bool current = canAddNewMortgage.BoolValue;
			// Recomputed after closures so the stored flag matches the current count and start
			// days.
			canAddNewMortgage.BoolValue = Get_CanGetNewMortgage();
		}

		public IEnumerable<FinancialHistory> Get_FinancialHistory () {
			return Get_FinancialHistory(financialHistory.value);
		}

		/// <summary>
		/// Converts each packed triple to a FinancialHistory; entries the set judges equal are kept
		/// only once.
		/// </summary>
		public static IEnumerable<FinancialHistory> Get_FinancialHistory (IEnumerable<Vector3Int> v3Collection) {
			// The HashSet keeps no order.
			HashSet<FinancialHistory> collection = new HashSet<FinancialHistory>();
			foreach(Vector3Int v3 in v3Collection) {
				collection.Add(new FinancialHistory(v3));
			}
			return collection;
		}

		/// <summary>
		/// Flattens each entry to x, y, z in order, so two entries give six ints;
		/// Do_ReadFinancialHistoryCollection reverses this.
		/// </summary>
		public static int[] Get_FinancialHistoryCollection (IEnumerable<Vector3Int> v3Collection) {
			if (v3Collection == null || v3Collection.Count() == 0) { return new int[0]; }

			int[] collection = new int[v3Collection.Count() * 3];
			int i = 0;
			foreach (Vector3Int v3 in v3Collection) {
				collection[i] = v3.x;
				collection[i + 1] = v3.y;
				collection[i + 2] = v3.z;
				i += 3;
			}
			return collection;
		}

		public static IEnumerable<Vector3Int> Do_ReadFinancialHistoryCollection (IEnumerable<int> collection) {
			List<Vector3Int> v3Collection = new List<Vector3Int>();
			if (collection == null || collection.Count() == 0) { return v3Collection; }

			// Reads complete triples only. For example, 7 ints give 2 entries, and the trailing
			// int is dropped. Identical triples are kept as separate entries.
			for (int i = 0; i < collection.Count() - 2; i+=3) {
				Vector3Int v3 = new Vector3Int(collection.ElementAt(i), collection.ElementAt(i+1), collection.ElementAt(i+2));
				v3Collection.Add(v3);
			}

			return v3Collection;
		}
	}
}
