/*
 * Keeps the player's stabled horses, the horses listed for sale, and the scene instances spawned
 * for stabled horses, in three separate lists. Reads are done by linear search over these lists.
 * Buying and adding pension horses spawn an instance first and hand it to HorsePlacer; the data
 * joins the lists only in the placer's confirm callback, and a cancel destroys the instance. Daily
 * and per-minute time events are passed to each stabled horse's data. At the end of each day,
 * expired listings are dropped and new ones are generated. Prices are a flat 300 per ride
 * productivity point.
 */
using MHUtils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL {
	/// <summary>
	/// Size of the variant range used for regular listings; get_NewAvailableHorse offers variants 1
	/// to this value, and 0 only after the unicorn unlock.
	/// </summary>
	public class HorseManager : Singleton<HorseManager>, IStartOfDay, IEndOfDay {
		public const int horseVariants = 8;

		/// <summary>
		/// The saved data for every owned or boarded horse; all counts, values and daily updates
		/// run over this list.
		/// </summary>
		List<HorseData_Stabled> horsesStabled = new List<HorseData_Stabled>();
		List<HorseData_Available> horsesAvailable = new List<HorseData_Available>();
		/// <summary>
		/// Spawned scene objects. A stabled horse may have no entry here until Do_InstantiateHorse
		/// runs for it.
		/// </summary>
		List<Instance_Horse> horsesInstances = new List<Instance_Horse>();

		const int basePersonalHorsePrice = 300;

		[SerializeField] Transform spawnPoint = null;
		[SerializeField] Texture2D[] horseAvatars = null;
		[SerializeField] Texture2D emptyAvatar = null;
		/// <summary>
		/// Looked up by each prefab's own key against the key reported by the horse data; see
		/// get_Prefab.
		/// </summary>
		[SerializeField] Instance_Horse[] prefabs = null;

		protected override void Awake() {
			base.Awake();
			// The subscription is to a static event, so OnDestroy removes it again to stop a
			// destroyed manager from still receiving minute steps.
			TimeManager.onNewMinuteStep.AddListener(on_MinuteStep);
		}
		protected override void OnDestroy() {
			base.OnDestroy();
			TimeManager.onNewMinuteStep.RemoveListener(on_MinuteStep);
		}

		public void Do_ReadData(SaveFile saveFile) {
			// Existing scene horses are destroyed before their data is replaced. This method
			// spawns nothing; Do_InstantiateHorse creates the new instances one at a time.
			do_DestroyHorses();
			horsesStabled = ReadWriteUtility.Do_ReadData<HorseData_Stabled>("horse_stabled", saveFile).ToList();
			horsesAvailable = ReadWriteUtility.Do_ReadData<HorseData_Available>("horse_available", saveFile).ToList();
		}
		public void Do_WriteData(SaveFile saveFile) {
			ReadWriteUtility.Do_WriteData(horsesStabled, saveFile);
			ReadWriteUtility.Do_WriteData(horsesAvailable, saveFile);
		}

		public Texture2D Get_Avatar(int variant) {
			// Out-of-range variants log an error and fall back to the empty avatar instead of
			// throwing.
			if (variant < 0 || variant >= horseAvatars.Length) {
				Debug.LogError("No avatar for horse variant: " + variant);
				return emptyAvatar;
			}
			return horseAvatars[variant];
		}
		public bool Get_Instance(ID id, out Instance_Horse horse) {
			// A null ID returns false without searching the instance list.
			if (id.Get_IsNull()) {
				horse = null;
				return false;
			}
			foreach (Instance_Horse instanceHorse in horsesInstances) {
				if (instanceHorse.Get_ID().Equals(id)) {
					horse = instanceHorse;
					return true;
				}
			}
			horse = null;
			return false;
		}

		public int Get_HorseCount() {
			return horsesStabled.Count;
		}
		public int Get_HorseCount(HorseType type) {
			int count = 0;
			foreach (HorseData_Stabled data in horsesStabled) {
				if (data.Type == type) {
					count += 1;
				}
			}
			return count;
		}
		public int Get_CaregiverBurden() {
			int burden = 0;
			foreach (var data in horsesStabled) {
				burden += data.Get_CaregiverBurden();
			}
			return burden;
		}
		public int Get_TotalValue() {
			int totalValue = 0;
			foreach (var data in horsesStabled) {
				if (data.Type == HorseType.Personal) {
					int ride = data.Get_RideProductivity();
					totalValue += get_ConstantPrice(ride);
				}
			}
			return totalValue;
		}
		/// <summary>
		/// When the flag is true (the default), only horses that have been cared for add their ride
		/// productivity. When it is false, every personal horse adds. Pension horses never count.
		/// </summary>
		public int Get_PersonalHorseProductivity(bool countNotCaredForHorses = true) {
			int personalProductivity = 0;
			foreach (var data in horsesStabled) {
				if (data.Type == HorseType.Personal) {
					if (!countNotCaredForHorses || data.Get_HasBeenCaredFor()) {
						personalProductivity += data.Get_RideProductivity();
					}
				}
			}
			return personalProductivity;
		}
		/// <summary>
		/// Pension horses sell for 0. A personal horse with ride productivity 4 sells for 4 × 300 =
		/// 1200.
		/// </summary>
		public int Get_HorseSellPrice(HorseData_Stabled horse) {
			if (horse.Type != HorseType.Personal) {
				return 0;
			}
			int ride = horse.Get_RideProductivity();

			return get_ConstantPrice(ride);
		}

		public IEnumerable<Instance_Horse> Get_Horses() {
			return horsesInstances;
		}
		public IEnumerable<Instance_Horse> Get_Horses(HorseType type) {
			// Matches are collected into a HashSet, so the result is unordered and each instance
			// appears once.
			HashSet<Instance_Horse> result = new HashSet<Instance_Horse>();
			foreach (Instance_Horse instanceHorse in horsesInstances) {
				if (instanceHorse.Get_HorseData().Type == type) {
					result.Add(instanceHorse);
				}
			}
			return result;
		}

		public IEnumerable<HorseData_Stabled> Get_StabledHorseData() {
			return horsesStabled;
		}
		public IEnumerable<HorseData_Stabled> Get_StabledHorseData(HorseType type) {
			HashSet<HorseData_Stabled> result = new HashSet<HorseData_Stabled>();
			foreach (HorseData_Stabled data in horsesStabled) {
				if (data.Type == type) {
					result.Add(data);
				}
			}
			return result;
		}
		public bool Get_StabledHorseData(ID id, out HorseData_Stabled data) {
			foreach (HorseData_Stabled horseData in horsesStabled) {
				if (horseData.Get_ID().Equals(id)) {
					data = horseData;
					return true;
				}
			}
			data = null;
			return false;
		}

		public IEnumerable<HorseData_Available> Get_AvailableHorseData() {
			return horsesAvailable;
		}
		public bool Get_AvailableHorse(ID id, out HorseData_Available horse) {
			return id.Get_Match(horsesAvailable, out horse);
		}

		public int Get_CaredForHorses() {
			int count = 0;
			foreach (HorseData_Stabled data in horsesStabled) {
				if (data.Get_HasBeenCaredFor()) {
					count += 1;
				}
			}
			return count;
		}
		public int Get_CaredForHorsesByPlayer() {
			int count = 0;
			foreach (HorseData_Stabled data in horsesStabled) {
				if (data.Get_HasBeenCaredFor() && data.Get_HasBeenCaredForByPlayer()) {
					count += 1;
				}
			}
			return count;
		}

		/// <summary>
		/// Fails if the ID has no stabled data (which is logged) or if that data is already marked
		/// instantiated, so one record never gets two scene objects.
		/// </summary>
		public bool Do_InstantiateHorse(ID id, HorseArea_Stable stableArea, out Instance_Horse horse) {
			if (!get_HorseDataStabled(id, out HorseData_Stabled data)) {
				horse = null;
				return false;
			}

			// Check if horse is already instantiated.
			if (data.IsInstantiated) {
				Debug.LogError("Horse is already instantiated");
				horse = null;
				return false;
			}

			horse = do_Instantiate(data);
			data.Do_MarkAsInstantiated();
			horsesInstances.Add(horse);
			// The instance is registered before it is given its stable area, so lookups by ID from
			// within that call can already find it.
			horse.Do_SetStableArea(stableArea, true);
			return true;
		}

		/// <summary>
		/// Removes the data, the instance and the scene object; the instance's Do_SelfDestruct
		/// tells the stable.
		/// </summary>
		public bool Do_RemovePensionHorse(Instance_Horse horse, bool playerChoice) {
			HorseData_Stabled horseData = horse.Get_HorseData();

			// Personal horses leave through Do_SellPersonalHorse instead.
			if (horseData.Type != HorseType.Pension) {
				Debug.LogError("Can only remove pension horses through this method");
				return false;
			}
			Debug.LogError("Log analytics");

			horsesStabled.Remove(horseData);
			horsesInstances.Remove(horse);
			horse.Do_SelfDestruct();
			return true;
		}
		public bool Do_SellPersonalHorse(HorseData_Stabled horse) {
			if (horse.Type != HorseType.Personal) {
				Debug.LogError("Can only sell personal horses");
				return false;
			}
			Debug.LogError("Log analytics");

			// The price is read while the data is still in the list. Money is credited before the
			// horse is removed.
			int value = Get_HorseSellPrice(horse);
			FinanceManager.Instance.Do_AddMoney(value, FinancialHistoryType.Inc_SellHorse);

			Do_DestroyHorseCompletely(horse);
			return true;
		}
		/// <summary>
		/// The listing stays for sale until the placement is confirmed and paid for. A cancel or a
		/// failed payment leaves every list unchanged.
		/// </summary>
		public void Do_BuyHorse(HorseData_Available dataAvailable, System.Action<Instance_Horse> onPlaced = null, System.Action onCancelled = null) {
			int day = TimeManager.Instance.CurrentDay;
			HorseData_Stabled dataStabled = new HorseData_Stabled(dataAvailable, day, HorseCareProfile.Get_PersonalCareProfile());
			float demandMultiplier = EventManager.Instance.Get_ActiveEventMultiplier(EventType.PriceChange_Horses);
			// The listed price is scaled by any active horse price event and rounded. For example,
			// 600 × 1.25 gives 750.
			int price = Mathf.RoundToInt(dataAvailable.Price * demandMultiplier);

			Instance_Horse instance = do_Instantiate(dataStabled);
			HorsePlacer.Instance.Do_BuyHorse(instance, price, () => {
				instance.Do_SelfDestruct();
				onCancelled?.Invoke();
			}, () => {
				// Money is checked only on confirm. On failure the spawned instance is destroyed,
				// as on cancel.
				if (!FinanceManager.Instance.Do_SubtractMoney(price, FinancialHistoryType.Exp_BuyHorse)) {
					Window_Popup.Show(new LocString("Localization", "[NOMONEY]"), false);
					instance.Do_SelfDestruct();
					onCancelled?.Invoke();
					return;
				}

				horsesAvailable.Remove(dataAvailable);
				horsesStabled.Add(dataStabled);
				horsesInstances.Add(instance);
				onPlaced?.Invoke(instance);
			}, false);
		}
		/// <summary>
		/// A price of 0 makes the placer show the plain place label. forceToPlace hides the
		/// placer's cancel button.
		/// </summary>
		public void Do_AddPensionHorse(CustomerData customer, System.Action<Instance_Horse> onPlaced, System.Action onCancelled, bool forceToPlace) {
			int day = TimeManager.Instance.CurrentDay;
			HorseData_Stabled dataStabled = new HorseData_Stabled(HorseType.Pension, day, HorseCareProfile.Get_PensionCareProfile());

			Instance_Horse instance = do_Instantiate(dataStabled);
			HorsePlacer.Instance.Do_BuyHorse(instance, 0, () => {
				instance.Do_SelfDestruct();
				onCancelled?.Invoke();
			}, () => {
				horsesStabled.Add(dataStabled);
				horsesInstances.Add(instance);
				onPlaced?.Invoke(instance);
			}, forceToPlace);
		}

		/// <summary>
		/// Removes only the scene object; the stabled data stays, so the horse still counts and can
		/// be instantiated again.
		/// </summary>
		public bool Do_DestroyHorseInstance(ID id) {
			if (!Get_Instance(id, out Instance_Horse horse)) {
				return false;
			}
			return Do_DestroyHorseInstance(horse);
		}
		public bool Do_DestroyHorseInstance(Instance_Horse instance) {
			if (instance == null) {
				return false;
			}
			horsesInstances.Remove(instance);
			instance.Do_SelfDestruct();
			return true;
		}

		public bool Do_DestroyHorseCompletely(ID id) {
			if (!get_HorseDataStabled(id, out HorseData_Stabled data)) {
				return false;
			}
			return Do_DestroyHorseCompletely(data);
		}
		/// <summary>
		/// The instance's Do_SelfDestruct tells the stable the horse was in.
		/// </summary>
		public bool Do_DestroyHorseCompletely(Instance_Horse instance) {
			if (instance == null) {
				return false;
			}
			HorseData_Stabled data = instance.Get_HorseData();
			horsesInstances.Remove(instance);
			horsesStabled.Remove(data);
			instance.Do_SelfDestruct();
			return true;
		}
		/// <summary>
		/// Data is removed even when no instance exists. When one does exist, its stable is told
		/// directly before the instance is destroyed.
		/// </summary>
		public bool Do_DestroyHorseCompletely(HorseData_Stabled data) {
			if (data == null) {
				return false;
			}
			if (Get_Instance(data.Get_ID(), out Instance_Horse instance)) {
				if (instance.Get_Stable(out Instance_Stable stable)) {
					stable.On_HorseWasRemoved(instance.Get_ID());
				}
				horsesInstances.Remove(instance);
				instance.Do_SelfDestruct();
			}
			horsesStabled.Remove(data);
			return true;
		}

		public void Do_CheckExclemationStatus(ID id) {
			if (Get_Instance(id, out Instance_Horse horse)) {
				horse.Do_CheckExclemationStatus();
			}
		}

		/// <summary>
		/// A fixed sale listing, added beside the random ones; do_UpdateAvailableHorses later
		/// removes it by the same expiry rule.
		/// </summary>
		public void Do_AddAvailableUnicorn() {
			// Fixed listing: variant range 0 to 1 (the unicorn) and a price equal to productivity 6, e.g. 1800.
			HorseData_Available unicorn = new HorseData_Available(HorseType.Personal, new Vector2Int(0, 1), 4, TimeManager.Instance.CurrentDay, 7, get_ConstantPrice(6));
			horsesAvailable.Add(unicorn);
		}

		public void On_StartOfDay(int day) {
			// Each handler iterates over a copy of the list, so the list can change during the
			// loop without invalidating the enumeration.
			foreach (HorseData_Stabled horseData in horsesStabled.ToArray()) {
				horseData.On_StartOfDay(day);
			}
		}
		public void On_EndOfDay(int day) {
			foreach (HorseData_Stabled horseData in horsesStabled.ToArray()) {
				horseData.On_EndOfDay(day);
			}
			// Listings are refreshed after every horse has run its own end-of-day step.
			do_UpdateAvailableHorses();
		}

		bool get_HorseDataStabled(ID id, out HorseData_Stabled horseData) {
			foreach (HorseData_Stabled data in horsesStabled) {
				if (data.Get_ID().Equals(id)) {
					horseData = data;
					return true;
				}
			}
			// A missed lookup logs the ID's integer value and returns false.
			Debug.LogError(id.Get_IntValue());
			horseData = null;
			return false;
		}
		public HorseData_Available get_NewAvailableHorse() {
			// The integer overload excludes its upper bound, so productivity is 1 to 3 and the
			// base price is 300 to 900. Example: 2 gives 600; randomness 1.1 gives 660; the
			// discount unlock gives 528.
			int minProd = Random.Range(1, 4);
			int minPrice = get_ConstantPrice(minProd);

			float randomness = Random.Range(0.85f, 1.15f);
			minPrice = Mathf.RoundToInt(minPrice * randomness);

			if (QuestManager.Instance.Get_HasUnlock(UnlockType.Horses_Discount)) {
				minPrice = Mathf.RoundToInt(minPrice * 0.8f);
			}

			// The lowest variant is lowered to 0, the unicorn, only after the unicorn unlock.
			Vector2Int variantRange = new Vector2Int(1, horseVariants);
			if (QuestManager.Instance.Get_HasUnlock(UnlockType.Horses_Unicorn)) {
				variantRange.x = 0;
			}

			return new HorseData_Available(HorseType.Personal, variantRange, Random.Range(1, 3),
				TimeManager.Instance.CurrentDay, Random.Range(1, 5), minPrice);
		}
		/// <summary>
		/// Linear in productivity. For example, 3 gives 900.
		/// </summary>
		int get_ConstantPrice(int productivity) {
			return productivity * basePersonalHorsePrice;
		}
		bool get_Prefab(string prefabKey, out Instance_Horse prefab) {
			foreach (var item in prefabs) {
				if (item.Get_PrefabKey() == prefabKey) {
					prefab = item;
					return true;
				}
			}
			Debug.LogError(prefabKey);
			prefab = null;
			return false;
		}

		void do_DestroyHorses() {
			foreach (var horse in horsesInstances) {
				// Entries whose scene object is already destroyed compare equal to null in Unity
				// and are skipped.
				if (horse == null) {
					continue;
				}
				horse.Do_SelfDestruct();
			}
			horsesInstances.Clear();
		}
		Instance_Horse do_Instantiate(HorseData_Stabled horseData) {
			string prefabKey = horseData.Get_PrefabKey();
			get_Prefab(prefabKey, out Instance_Horse prefab);
			var instance = Instantiate(prefab);
			instance.Do_SetData(horseData);
			// Every new instance appears at the spawn point, with the spawn point's rotation,
			// before any placement moves it.
			instance.transform.position = spawnPoint.position;
			instance.transform.eulerAngles = spawnPoint.eulerAngles;
			return instance;
		}
		void do_UpdateAvailableHorses() {
			int day = TimeManager.Instance.CurrentDay;
			for (int i = 0; i < horsesAvailable.Count; i++) {
				var horse = horsesAvailable[i];
				// Expiry uses a strict comparison. A listing with AvailableSince 10 and
				// AvailableFor 3 is still listed on day 13 and removed on day 14. The index is
				// stepped back so the element shifted into the removed slot is not skipped.
				if (day - horse.AvailableSince > horse.AvailableFor) {
					horsesAvailable.RemoveAt(i);i--;
				}
			}

			// Up to 8 − count attempts are made, and each adds a listing unless the roll is 1, a
			// 2-in-3 chance. With 5 listings left, 3 attempts add 2 on average. A negative count
			// makes no attempts.
			int spawnHorsesCount = 8 - horsesAvailable.Count;
			for (int i = 0; i < spawnHorsesCount; i++) {
				if (Random.Range(0, 3) != 1) {
					horsesAvailable.Add(get_NewAvailableHorse());
				}
			}

			// The loop guarantees at least two listings, whatever the random rolls produced.
			while (horsesAvailable.Count < 2) {
				horsesAvailable.Add(get_NewAvailableHorse());
			}
		}

		void on_MinuteStep() {
			foreach (HorseData_Stabled horseData in horsesStabled.ToArray()) {
				horseData.On_MinuteStep();
			}
		}
	}
}
