using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Three-part numeric version such as "1.4.2"; anything else marks it null.
	/// </summary>
	public class AppVersion
	{
		private int versionA;
		private int versionB;
		private int versionC;
		public bool isNull { get; private set;}

		public AppVersion(string versionString)
		{
			string[] splitted = versionString.Split('.');
			if (splitted.Length != 3)
			{
				Debug.LogError("Invalid version string: " + versionString);
				isNull = true;
				return;
			}

			// Non-short-circuit & runs every parse, e.g. "1.x.3" still sets A=1 and C=3 but is
			// null.
			bool success = int.TryParse(splitted[0], out versionA) & int.TryParse(splitted[1], out versionB) & int.TryParse(splitted[2], out versionC);
			isNull = !success;
		}

		/// <summary>
		/// Compares part by part: 1.10.0 is newer than 1.9.5 because 10 &gt; 9.
		/// </summary>
		public bool Get_IsSameOrNewer(AppVersion asVersion)
		{
			// Version part A is different
			if (versionA != asVersion.versionA)
				return versionA > asVersion.versionA;

			// Version part B is different
			if (versionB != asVersion.versionB)
				return versionB > asVersion.versionB;

			// Version part C is same or newer
			return versionC == asVersion.versionC || versionC > asVersion.versionC;
		}

		/// <summary>
		/// An unreadable minimum or current version counts as valid so players are never blocked by
		/// a bad string.
		/// </summary>
		public static bool Get_IsValidVersion(string minimumVersionText)
		{
			// Get minimum version
			AppVersion minimumVersion = new AppVersion(minimumVersionText);
			if (minimumVersion.isNull)
				return true;

			// Get current application version
			AppVersion current = new AppVersion(Application.version);
			if (current.isNull)
				return true;

			// Check if current version is newer than the minimum version
			return current.Get_IsSameOrNewer(minimumVersion);
		}

	}

}
