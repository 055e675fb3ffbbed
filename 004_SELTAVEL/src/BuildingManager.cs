/*
 * Keeps the placed buildings, held in the inherited instances collection, and answers queries over
 * them: filtering by type, counting, and summing value, appeal and capacities. Buildings are
 * created from SaveFileData records, both when loading and when placing new ones, and
 * get_PrefabKey supplies each record's type value as the prefab key. Resource methods spread
 * stored goods across storage buildings: adding fills stores already of that kind before claiming
 * untyped ones, and subtracting drains the least-filled stores first. Upgrades run as an awaited
 * sequence that pauses time and input, plays despawn and spawn animations, and rebuilds each
 * building from its own rewritten save data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The day hooks from IStartOfDay and IEndOfDay are passed on to every building in turn.
	/// </summary>
	public class BuildingManager : SingletonManager<BuildingManager, Instance_Building>, IEndOfDay, IStartOfDay
	{
		/// <summary>
		/// Counter stored under its own key; Do_LogBuildingPainted raises it and
		/// Get_BuildingsPaintedCount reads it.
		/// </summary>
		private SavableInt buildingsPaintedCount = new SavableInt("buildings_painted_count");
		/// <summary>
		/// Key under which ReadWriteUtility reads and writes this manager's own data, apart from
		/// the per-building records.
		/// </summary>
		public const string dataKey = "buildingmanager";
		public const string underConstructionPrefabKey = "under_construction";
		/// <summary>
		/// Requires both an exact TypeID match and a successful cast to T, so a building of the
		/// right id but another class is skipped. Returns true only when at least one building
		/// matched.
		/// </summary>
		public bool Get_Buildings<T>(string typeID, out IEnumerable<T> buildings) where T : Instance_Building
		{
			var returnBuildings = new HashSet<T>();
			foreach (Instance_Building building in instances)
			{
				if (building.TypeID != typeID)
					continue;

				T castBuilding = building as T;
				if (castBuilding == null)
					continue;

				returnBuildings.Add(castBuilding);
			}

			buildings = returnBuildings;
			return buildings.Count() != 0;
		}

		public bool Get_Buildings(out IEnumerable<Instance_Building> buildings, params Type[] types)
		{
			// The HashSet drops duplicates, so a building appears once even if instances held it
			// twice.
			var returnBuildings = new HashSet<Instance_Building>();
			var typesList = types.ToList();

			foreach (Instance_Building building in instances)
			{
				// Compares the exact runtime type, so subclasses of a listed type are not
				// included, unlike the generic overloads that use an as-cast.
				if (typesList.Contains(building.GetType()))
				{
					returnBuildings.Add(building);
				}
			}

			buildings = returnBuildings;
			return returnBuildings.Count != 0;
		}

		/// <summary>
		/// The as-cast also accepts subclasses of T, so asking for Instance_Building returns every
		/// building.
		/// </summary>
		public bool Get_Buildings<T>(out IEnumerable<T> buildings) where T : Instance_Building
		{
			var returnBuildings = new HashSet<T>();
			foreach (Instance_Building building in instances)
			{
				T castBuilding = building as T;
				if (castBuilding == null)
					continue;
				
				returnBuildings.Add(castBuilding);
			}
			
			buildings = returnBuildings;
			return buildings.Count() != 0;
		}

		/// <summary>
		/// Convenience form that drops the bool; the result is an empty set rather than null when
		/// nothing matches.
		/// </summary>
		public IEnumerable<T> Get_Buildings<T>() where T : Instance_Building
		{
			Get_Buildings(out IEnumerable<T> buildings);
			return buildings;
		}

		/// <summary>
		/// Returns the first match in the order of instances, or false with a null out value when
		/// none casts to T.
		/// </summary>
		public bool Get_FirstBuilding<T>(out T building) where T : Instance_Building
		{
			foreach (Instance_Building target in instances)
			{
				var castTarget = target as T;
				if (castTarget != null)
				{
					building = castTarget;
					return true;
				}
			}

			building = null;
			return false;
		}
		
		public int Get_BuildingCount()
		{
			return instances.Count;
		}

		/// <summary>
		/// Looks up each building's database entry by TypeID and counts those whose stage equals
		/// the given stage.
		/// </summary>
		public int Get_BuildingCount(int stage)
		{
			var count = 0;
			foreach (Instance_Building building in instances)
			{
				if (BuildingDatabase.Get_Entry(building.TypeID).stage == stage)
				{
					count++;
				}
			}

			return count;
		}

		public int Get_BuildingCount<T>()
		{
			var count = 0;
			foreach (Instance_Building building in instances)
			{
				if (building is T)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Counts buildings whose TypeID equals typeID by handing that predicate to
		/// Get_CustomCount.
		/// </summary>
		public int Get_BuildingCount(string typeID)
		{
			return Get_CustomCount(
				(building) => building.TypeID == typeID);
		}

		public int Get_BuildingsPaintedCount() 
		{
			return buildingsPaintedCount.value;
		}

		/// <summary>
		/// Builds a fresh save record with a new ID, then instantiates it through the same path
		/// used for loading, so new and loaded buildings are set up alike.
		/// </summary>
		public Instance_Building Get_NewBuilding(string typeID, int buildTime, string buildType)
		{
			SaveFileData saveData = new SaveFileData("building", new [] {
				new SaveFileValue("id", SingletonCreator<IDGenerator>.Instance.Get_NewID()),
				new SaveFileValue("type", typeID),
				new SaveFileValue("buildtime", buildTime),
				new SaveFileValue("buildtype", buildType)
			});
			
			return do_Instantiate(saveData);
		}

		public Instance_Building Get_NewBuilding(SaveFileData saveData)
		{
			return do_Instantiate(saveData);
		}

		/// <summary>
		/// Counts buildings per type first, so the database is read once per type; for example
		/// three buildings of a type worth 10 add 30.
		/// </summary>
		public int Get_TotalValue()
		{
			var typeValueDictionary = new Dictionary<string, int>();

			foreach (Instance_Building building in instances)
			{
				if (!typeValueDictionary.ContainsKey(building.TypeID))
				{
					typeValueDictionary.Add(building.TypeID, 0);
				}
				typeValueDictionary[building.TypeID] ++;
			}

			var totalValue = 0;
			foreach (KeyValuePair<string,int> keyValue in typeValueDictionary)
			{
				totalValue += BuildingDatabase.Get_Entry(keyValue.Key).value * keyValue.Value;
			}

			return totalValue;
		}

		/// <summary>
		/// Sums the appeal of each building's database entry; duplicate types are each counted.
		/// </summary>
		public int Get_Appeal()
		{
			var appeal = 0;

			foreach (Instance_Building building in instances)
			{
				appeal += BuildingDatabase.Get_Entry(building.TypeID).appeal;
			}
			
			return appeal;
		}
		
		/// <summary>
		/// Existing instances are destroyed first so that loading does not add to buildings already
		/// placed; then every "building" record is instantiated.
		/// </summary>
		public void Do_ReadData(SaveFile saveFile)
		{
			do_DestroyInstances();
			ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
			IEnumerable<SaveFileData> buildings = saveFile.Get_AllSaveData("building");
			
			foreach (SaveFileData saveData in buildings)
			{
				do_Instantiate(saveData);
			}
		}

		/// <summary>
		/// Only buildings whose Do_WriteData returns true are saved; all records go out under the
		/// "building" key that Do_ReadData reads back.
		/// </summary>
		public void Do_WriteData(SaveFile saveFile)
		{
			ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
			var buildingSaveData = new HashSet<SaveFileData>();
			foreach (Instance_Building instance in instances)
			{
				if (instance.Do_WriteData(out SaveFileData saveData))
				{
					buildingSaveData.Add(saveData);
				}
			}
			saveFile.Do_AddData("building", buildingSaveData);
		}

		public void Do_LogBuildingPainted() 
		{
			buildingsPaintedCount.value += 1;
		}

		/// <summary>
		/// Picks buildings whose build time has run out and returns early when there are none, so
		/// input and time are only held while upgrades play.
		/// </summary>
		public async Awaitable Do_UpgradeCheck()
		{
			HashSet<Instance_Building> upgradeableBuildings = new HashSet<Instance_Building>();

			foreach (Instance_Building instance in instances)
			{
				if (instance.BuildTimeLeft == 0)
				{
					upgradeableBuildings.Add(instance);
				}
			}

			if (upgradeableBuildings.Count == 0) 
			{
				return;
			}
			await routine_BuildingUpgrades(upgradeableBuildings);
		}

		private async Awaitable routine_BuildingUpgrades(IEnumerable<Instance_Building> buildingsToUpgrade)
		{
			MHUtils.ActionToken inputDisableToken = null;
			MHUtils.ActionToken timePauseToken = null;

			// Taking these tokens disables input and pauses time until they are returned at the
			// end of the sequence.
			MHUtils.Singleton<InputManager>.Instance.disableTokenKeeper.Do_RefreshToken(ref inputDisableToken);
			MHUtils.Singleton<TimeManager>.Instance.pauseTokenKeeper.Do_RefreshToken(ref timePauseToken);
 
			foreach (Instance_Building building in buildingsToUpgrade)
			{
				// One flag is shared by three steps: the camera callback sets it true, the despawn
				// callback sets it false, the spawn callback sets it true again, and each wait
				// loop polls for that change.
				var callback = false;
				Singleton<CameraControls>.Instance.Do_LookAtTransform(building.Movement.Get_MiddlePoint(), 0.5f, 0.7f,
					MHUtils.EaseType.Quadratic, MHUtils.CalculateType.Multiple,
					reachedTransformCallback: () => { callback = true; });

				while (!callback)
					await Awaitable.NextFrameAsync();

				building.Do_DespawnAnimation(onComplete: () => { callback = false; });

				while (callback)
					await Awaitable.NextFrameAsync();

				building.gameObject.SetActive(false);
				await Awaitable.WaitForSecondsAsync(0.5f);
				// Upgrading happens before writing data, so the record used to rebuild the
				// building already holds the upgraded state.
				building.Do_FinishUpgrading();

				SaveFileData newData;
				building.Do_WriteData(out newData);
				// The old instance is destroyed before the new one is created from its record, and
				// the new one takes its prefab from that record's type.
				Do_DestroyInstance(building);
				Instance_Building newInstance = Get_NewBuilding(newData);

				newInstance.Do_SpawnAnimation(onComplete: () => { callback = true; });
								
				while (!callback)
					await Awaitable.NextFrameAsync();

				await Awaitable.WaitForSecondsAsync(0.5f);
			}

			// reset
			timePauseToken.Do_Return();
			inputDisableToken.Do_Return();
        }

		/// <summary>
		/// Returns null unless the build time has reached zero and the database entry names an
		/// upgradeTo type.
		/// </summary>
		public Instance_Building Do_FinishConstruction(Instance_Building building)
		{
			if (building.BuildTimeLeft != 0)
			{
				return null;
			}

			string upgradeTo = BuildingDatabase.Get_Entry(building.TypeID).upgradeTo;
			
			if (string.IsNullOrWhiteSpace(upgradeTo))
			{
				return null;
			}
			
			building.Do_WriteData(out SaveFileData saveData);
			// Changing the type in the record makes do_Instantiate pick the upgraded prefab; build
			// time is also set to -1 in the record.
			saveData.Do_ModifyValue(new SaveFileValue("type", upgradeTo));
			saveData.Do_ModifyValue(new SaveFileValue("buildtime", -1));
			
			// The replacement is created before the old building is destroyed.
			Instance_Building newInstance = do_Instantiate(saveData);
			Do_DestroyInstance(building);
			
			Debug.LogError("Wat gebeurt er nu met de paarden e.d.?");

			return newInstance;
		}

		/// <summary>
		/// Iterates a copy so that a building's handler may add or remove buildings without
		/// altering the collection being looped over.
		/// </summary>
		public void On_StartOfDay(int day)
		{
			Instance_Building[] buildingCopy = instances.ToArray();
			foreach (Instance_Building building in buildingCopy)
			{
				building.On_StartOfDay(day);
			}
		}

		public void On_EndOfDay(int day)
		{
			Instance_Building[] buildingCopy = instances.ToArray();
			foreach (Instance_Building building in buildingCopy)
			{
				building.On_EndOfDay(day);
			}
		}
		
		/// <summary>
		/// An absent type yields an empty key.
		/// </summary>
		protected override string get_PrefabKey(SaveFileData saveData)
		{
			return saveData.Get_Value("type", "");
		}

		#region Storages

		/// <summary>
		/// Adds up stored amount and capacity over the storages whose kind equals type; count and
		/// capacity are zero when none match.
		/// </summary>
		public void Get_StorageNumbers(StorageType type, out int count, out int capacity)
		{
			Get_Buildings(out IEnumerable<Instance_Storage> stores);
			count = 0;
			capacity = 0;
			foreach (Instance_Storage store in stores)
			{
				if (store.StoredType == type)
				{
					count += store.StoredAmount;
					capacity += store.MaxCapacity;
				}
			}
		}

		/// <summary>
		/// Adds up hay and straw separately in one pass; storages of any other kind are ignored.
		/// </summary>
		public void Get_StorageNumbers(out int hayCount, out int hayCapacity, out int strawCount, out int strawCapacity)
		{
			Get_Buildings(out IEnumerable<Instance_Storage> stores);
			hayCount = 0;
			strawCount = 0;
			hayCapacity = 0;
			strawCapacity = 0;
			foreach (Instance_Storage store in stores)
			{
				switch (store.StoredType)
				{
					case StorageType.Hay:
						hayCount += store.StoredAmount;
						hayCapacity += store.MaxCapacity;
						break;
					case StorageType.Straw:
						strawCount += store.StoredAmount;
						strawCapacity += store.MaxCapacity;
						break;
				}
			}
		}

		public int Get_StorageCapacity()
		{
			Get_Buildings(out IEnumerable<Instance_Storage> stores);

			var totalCapacity = 0;
			
			foreach (Instance_Storage store in stores)
			{
				totalCapacity += store.MaxCapacity;
			}

			return totalCapacity;
		}

		/// <summary>
		/// Only storages already set to the given kind are returned, unlike Get_SortedStorage,
		/// which also takes empty ones.
		/// </summary>
		public IEnumerable<Instance_Storage> Get_Storages(StorageType type)
		{
			var returnStoreCollection = new HashSet<Instance_Storage>();
			
			foreach (Instance_Building building in instances)
			{
				var storage = building as Instance_Storage;
				if (storage == null)
					continue;
				if (storage.StoredType != type)
					continue;
				
				returnStoreCollection.Add(storage);
			}

			return returnStoreCollection;
		}

		/// <summary>
		/// Returns storages of the given kind plus every empty storage of another kind, ordered
		/// from least to most stored.
		/// </summary>
		public IEnumerable<Instance_Storage> Get_SortedStorage(StorageType type)
		{
			IEnumerable<Instance_Storage> allStores = Get_Buildings<Instance_Storage>();
			var returnStorage = new List<Instance_Storage>();

			foreach (Instance_Storage store in allStores)
			{
				if (store.StoredType == type)
				{
					returnStorage.Add(store);
				}
				else if (store.StoredAmount == 0)
				{
					returnStorage.Add(store);
				}
			}

			returnStorage.Sort((a, b) => a.StoredAmount - b.StoredAmount);
			return returnStorage;
		}
		
		/// <summary>
		/// Only storage already set to this type counts; empty storages of other types are ignored
		/// here, as in adding (which also fills a storage that has no type yet).
		/// </summary>
		public bool Get_CanStoreResources(StorageType type, int amount)
		{
			IEnumerable<Instance_Storage> storages = Get_Buildings<Instance_Storage>();
			int amountLeftOver = 0;
			foreach (Instance_Storage store in storages)
			{
				if (store.StoredType == type)
				{
					// Each matching store's free space is taken off the needed amount; needing 10
					// with 4 and 7 free gives 6, then -1, so true.
					amountLeftOver = store.MaxCapacity - store.StoredAmount;
					amount -= amountLeftOver;
					if (amount <= 0)
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Plans every deduction first and applies them only after the loop, least-filled stores
		/// first; with stores of 3 and 5 and a request of 6, the first is emptied and the second
		/// gives 3.
		/// </summary>
		public bool Do_SubtractResources(int amount, StorageType type)
		{
			if (amount <= 0)
			{
				return true;
			}

			var storesToDeduct = new List<(Instance_Storage store, int amount)>();

			IEnumerable<Instance_Storage> sortedStorage = Get_SortedStorage(type);

			int originalAmount = amount;
			foreach (Instance_Storage store in sortedStorage)
			{
				if (store.StoredAmount == 0)
				{
					continue;
				}
				if (store.StoredAmount >= amount)
				{
					storesToDeduct.Add((store, amount));
					amount = 0;
					break;
				}
				storesToDeduct.Add((store, store.StoredAmount));
				amount -= store.StoredAmount;
			}

			// When nothing could be taken, no store is changed and false is returned; a
			// non-positive request counts as done.
			if (amount == originalAmount)
			{
				return false;
			}

			foreach ((Instance_Storage store, int amountToSubtract) in storesToDeduct)
			{
				store.Do_SubtractResource(amountToSubtract);
			}
			
			Singleton<ResourceUI>.Instance.Do_UpdateResources();

			return true;
		}

		public bool Do_AddResources(int amount, StorageType type)
		{
			if (amount <= 0)
			{
				return false;
			}
			if (type == StorageType.NONE)
			{
				return false;
			}
			
			// Each pass takes only the stores of its kind (the sorted list also holds every empty store).
			IEnumerable<Instance_Storage> get_StoresOf(StorageType kind) => Get_SortedStorage(kind).Where(store => store.StoredType == kind);
			IEnumerable<Instance_Storage> sortedStorage = get_StoresOf(type);
			// The out parameter carries the leftover into the second pass; for example 10 hay with
			// one hay store having 4 free leaves 6 for untyped stores.
			if (do_AddResources(sortedStorage, amount, type, out amount))
			{
				return true;
			}

			sortedStorage = get_StoresOf(StorageType.NONE);
			if (do_AddResources(sortedStorage, amount, type, out amount))
			{
				return true;
			}
			
			Debug.Log("FOUND NO STORAGE(S) TO ADD TO");
			return false;
		}

		/// <summary>
		/// Fills stores in the given order until the amount is used up and reports through leftOver
		/// what did not fit.
		/// </summary>
		private bool do_AddResources(IEnumerable<Instance_Storage> sortedStorage, int amount, StorageType type, out int leftOver)
		{
			foreach (Instance_Storage store in sortedStorage)
			{
				if (store.CapacityLeft == 0)
				{
					continue;
				}

				// A store that has no kind yet takes the delivered kind before it is filled.
				if (store.StoredType == StorageType.NONE)
				{
					store.Do_ChangeStorageType(type);
				}

				// Takes the smaller of free space and what is left, so a store is never filled
				// past its capacity.
				int amountCanStore = Mathf.Min(store.CapacityLeft, amount);
				amount -= amountCanStore;
					
				store.Do_AddResource(amountCanStore);

				if (amount == 0)
				{
					break;
				}
			}

			leftOver = amount;
			return leftOver == 0;
		}

		#endregion

		#region livestock

		/// <summary>
		/// Sums the maximum horse count of every paddock.
		/// </summary>
		public int Get_PaddockCapacity()
		{
			Get_Buildings(out IEnumerable<Instance_Paddock> paddocks);

			var totalCapacity = 0;
			
			foreach (Instance_Paddock paddock in paddocks)
			{
				totalCapacity += paddock.Get_MaxHorseCount();
			}

			return totalCapacity;
		}

		/// <summary>
		/// Returns the first paddock reporting room, or false with a null paddock.
		/// </summary>
		public bool Get_HasEmptyPaddockSpot(out Instance_Paddock paddock)
		{
			Get_Buildings(out IEnumerable<Instance_Paddock> paddocks);
			
			foreach (Instance_Paddock paddockInstance in paddocks)
			{
				if (paddockInstance.Get_HasRoom())
				{
					paddock = paddockInstance;
					return true;
				}
			}

			paddock = null;
			return false;
		}		
		
		public int Get_StableCapacity()
		{
			Get_Buildings(out IEnumerable<Instance_Stable> stables);

			var totalCapacity = 0;
			
			foreach (Instance_Stable stable in stables)
			{
				totalCapacity += stable.Get_MaxHorseCount();
			}

			return totalCapacity;
		}

		/// <summary>
		/// Finds the first stable whose Get_Horse finds the given horse id.
		/// </summary>
		public bool Get_StableOfHorse(ID horseID, out Instance_Stable stable)
		{
			Get_Buildings(out IEnumerable<Instance_Stable> stables);
			foreach (var stable1 in stables)
			{
				if (stable1.Get_Horse(horseID, out Instance_Horse _))
				{
					stable = stable1;
					return true;
				}
			}

			stable = null;
			return false;
		}
		
		/// <summary>
		/// Free places are each stable's maximum horse count minus its current horse count, summed.
		/// </summary>
		public int Get_AvailableHorseCapacity()
		{
			var horsePlaceLeft = 0;
			
			Get_Buildings(out IEnumerable<Instance_Stable> stables);
			foreach (Instance_Stable stable in stables)
			{
				horsePlaceLeft += stable.Get_MaxHorseCount() - stable.Get_HorseCount();
			}

			return horsePlaceLeft;
		}	

		#endregion

		#region manure

		/// <summary>
		/// Orders manure storages from most to least stored, so adding fills the fullest stores
		/// first.
		/// </summary>
		public IEnumerable<Instance_ManureStorage> Get_SortedManureStorage()
		{
			List<Instance_ManureStorage> returnStorage = new List<Instance_ManureStorage>();
			foreach (Instance_Building building in instances)
			{
				var store = building as Instance_ManureStorage;
				if (store != null)
				{
					returnStorage.Add(store);
				}
			}

			returnStorage.Sort((a,b) => b.StoredAmount - a.StoredAmount);
			return returnStorage;
		}

		public int Get_ManureCount()
		{
			var amount = 0;
			foreach (Instance_Building building in instances)
			{
				var store = building as Instance_ManureStorage;
				if (store != null)
				{
					amount += store.StoredAmount;
				}
			}

			return amount;
		}

		/// <summary>
		/// Plans the amounts per store, then applies them; with free space of 2 and 10 and 5 to
		/// add, the first takes 2 and the second 3.
		/// </summary>
		public bool Do_AddManure(int amount)
		{
			if (amount <= 0)
			{
				return true;
			}

			var storesToFill = new List<(Instance_ManureStorage store, int amount)>();

			IEnumerable<Instance_ManureStorage> sortedStorage = Get_SortedManureStorage();

			int originalAmount = amount;
			foreach (Instance_ManureStorage store in sortedStorage)
			{
				if (store.CapacityLeft == 0)
				{
					continue;
				}
				if (store.CapacityLeft >= amount)
				{
					storesToFill.Add((store, amount));
					amount = 0;
					break;
				}
				storesToFill.Add((store, store.CapacityLeft));
				amount -= store.CapacityLeft;
			}

			if (amount == originalAmount)
			{
				return false;
			}

			foreach ((Instance_ManureStorage store, int amountToStore) in storesToFill)
			{
				store.Do_AddToStorage(amountToStore);
			}

			return true;
		}

		#endregion
		
		#region focus

		/// <summary>
		/// Returns 0 when there is no shed, otherwise the highest stage among the sheds' data
		/// entries.
		/// </summary>
		public int Get_HighestShedStage()
		{
			var highestStage = 0;

			foreach (Instance_Shed building in Get_Buildings<Instance_Shed>())
			{
				BuildingDataEntry entry = building.Get_DataEntry();
				if (entry.stage > highestStage)
				{
					highestStage = entry.stage;
				}
			}
			
			return highestStage;
		}

		#endregion

		/// <summary>
		/// Has every mailbox check its own unread mail.
		/// </summary>
		public void Do_CheckUnreadMail()
		{
			foreach (Instance_Mailbox box in Get_Buildings<Instance_Mailbox>())
			{
				box.Do_CheckUnreadMail();
			}
		}
	}
}
