using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// One building type of the BuildingDatabase. value is both the worth of a building and the
	/// price of a new one; an upgrade (upgradeFrom set) costs the difference with the building it
	/// replaces. A buildTime of -1 places the building at once, without construction.
	/// </summary>
	[System.Serializable]
	public class BuildingDataEntry
	{
		private const string localizationFile = "Localization_Buildings";

		public string typeID;
		[SerializeField] private string nameKey;
		[SerializeField] private string descriptionKey;

		public int stage;
		public int value;
		public int appeal;
		public int buildTime = -1;
		/// <summary>
		/// Paid every week; a negative amount (the windmill's energy) is revenue.
		/// </summary>
		public int energyCosts;
		public int insuranceCosts;
		public Vector2Int size = Vector2Int.one;

		/// <summary>
		/// False for buildings the player can neither buy nor demolish (house, board, first shed).
		/// </summary>
		public bool canBuild = true;
		public UnlockType buildUnlock;
		public string upgradeFrom;
		public string upgradeTo;

		public LocString name => new LocString(localizationFile, nameKey);
		public LocString buildDescription => new LocString(localizationFile, descriptionKey);
		public bool isUpgraded => !string.IsNullOrEmpty(upgradeFrom);
		public int weeklyCosts => energyCosts + insuranceCosts;
		public string sizeString => $"{size.x}x{size.y}";
	}
}
