using System.Collections.Generic;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Every building type, kept as an asset (BuildingDatabase) that is loaded on first use and
	/// looked up by typeID.
	/// </summary>
	public class BuildingDatabase : ScriptableObject
	{
		private const string assetKey = "BuildingDatabase";
		private static BuildingDatabase instance;

		[SerializeField] private BuildingDataEntry[] entries;

		public static IEnumerable<BuildingDataEntry> Get_AllEntries()
		{
			return get_Instance()?.entries ?? new BuildingDataEntry[0];
		}

		/// <summary>
		/// Returns null when no entry has the typeID.
		/// </summary>
		public static BuildingDataEntry Get_Entry(string typeID)
		{
			foreach (BuildingDataEntry entry in Get_AllEntries())
			{
				if (entry.typeID == typeID)
				{
					return entry;
				}
			}

			return null;
		}

		/// <summary>
		/// The buildable entries whose unlock is owned and whose stage the shed allows: up to the
		/// shed's stage, or one above it for the shed's own upgrade.
		/// </summary>
		public static IEnumerable<BuildingDataEntry> Get_BuildableEntries(int shedStage)
		{
			return Get_AllEntries().Where(entry => entry.canBuild &&
				Singleton<QuestManager>.Instance.Get_HasBuildingUnlock(entry.buildUnlock, entry.stage, shedStage)).ToArray();
		}

		/// <summary>
		/// A new building costs its value; an upgrade the value it adds, so an upgrade from 2000 to
		/// 6000 costs 4000. An unknown typeID costs 0.
		/// </summary>
		public static int Get_BuildCost(string typeID)
		{
			BuildingDataEntry entry = Get_Entry(typeID);
			if (entry == null)
			{
				return 0;
			}

			BuildingDataEntry fromEntry = entry.isUpgraded ? Get_Entry(entry.upgradeFrom) : null;
			return fromEntry == null ? entry.value : Mathf.Max(0, entry.value - fromEntry.value);
		}

		private static BuildingDatabase get_Instance()
		{
			if (instance == null)
			{
				instance = Resources.Load<BuildingDatabase>(assetKey);
			}

			return instance;
		}
	}
}
