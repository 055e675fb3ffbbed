using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// Windows builds are installed from the download page, so they check the minimum version there;
	/// other platforms update through their store and always pass.
	/// </summary>
	public static class WindowsUpdateCheck
	{
		private const string versionFileUrl = "https://downloads.studio.example/stable-success/LatestVersion.txt";
		private const string downloadPageUrl = "https://downloads.studio.example/stable-success/";

		/// <summary>
		/// A failed download passes, so players without a connection are not blocked.
		/// </summary>
		public static async Awaitable<bool> Do_CheckIsOnValidVersion()
		{
			if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
			{
				return true;
			}

			string minimumVersion = await Awaitables.Do_Download(versionFileUrl, 5);
			if (string.IsNullOrWhiteSpace(minimumVersion))
			{
				return true;
			}

			return AppVersion.Get_IsValidVersion(minimumVersion.Trim());
		}

		/// <summary>
		/// Tells the player to update; OK opens the download page.
		/// </summary>
		public static void Do_OpenUpdateWindow()
		{
			Window_Popup.Show(new LocString("Localization_Windows", "[WIN_UPDATE_REQUIRED]"), () => Application.OpenURL(downloadPageUrl));
		}
	}
}
