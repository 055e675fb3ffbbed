using UnityEngine;
using MHUtils;

namespace SELTAVEL
{
	/// <summary>
	/// Drives the main menu flow: splashes, version and login checks, save loading, then tour and
	/// news.
	/// </summary>
	public class MainMenuManager : GameManagerBase
	{
		private const string splashImageUrl = "https://downloads.studio.example/stable-success/SplashImage.png";
		private const string versionCheckUrl = "https://downloads.studio.example/stable-success/LatestVersion.txt";

		[SerializeField] private Splash stakeholderSplash;
		[SerializeField] private UnityEngine.UI.RawImage stakeholderImage;
		[SerializeField] private RectTransform fullResolutionRectT; // RectTransform set to full resolution, so we can scale our downloaded image properly
		[Space]
		[SerializeField] private SplashPlayer splashPlayer;
		[SerializeField] private NewsPopup newsPopup;
		[SerializeField] private CameraTourManager tourManager;
		[SerializeField] private PortfolioApp.PortfolioInstance portfolioInstance;
		[Space]
		[SerializeField] private GameObject optionsPopupButton;
		[SerializeField] private GameObject spinner;

		// Private
		private ActionToken inputToken;
		private static bool hasPlayedSplashes;

		// Main
		private void Start()
		{
			// Disable options button as it can cause trouble with saving a new game
			optionsPopupButton.gameObject.SetActive(false);

			// Play splash at start if we don't have a user
			if (SessionManager.user != null)
			{
				Debug.Log("Already logged in");

				// Remove splash playing screen
				Destroy(splashPlayer.gameObject);

				// Load player save
				do_LoadSaveFile(SessionManager.Get_PlayerSaveFile(), LoadType.Barebones);

				// Load respective horse into portfolio
				on_SaveFileLoaded();

				return;
			}

			// Show black and block input
			fadeScreen.Do_ShowBlack();
			// The input token is returned in on_SaveFileLoaded once loading finishes.
			Singleton<InputManager>.Instance.disableTokenKeeper.Do_RefreshToken(ref inputToken);

			// Play data splash with timeout and logo splash
			do_PlaySplashes();
		}

		// Version
		protected async Awaitable<bool> get_IsMostRecentVersion()
		{
			string minimumVersion = await SELTAVEL.Awaitables.Do_Download(versionCheckUrl, 5);
			return AppVersion.Get_IsValidVersion(minimumVersion);
		}

		// Splash screens
		private async void do_PlaySplashes()
		{
			// Return directly if we already have played splashes (this fires again when we re-do the whole save/load)
			if (hasPlayedSplashes)
			{
				Destroy(splashPlayer.gameObject);
				do_CheckIsLoggedIn();
				return;
			}
			else
				hasPlayedSplashes = true;

			// Download data
			Texture2D data = await Awaitables.Do_DownloadTexture(splashImageUrl, 5);
			if (data == null)
				splashPlayer.Do_RemoveSplash(stakeholderSplash);
			else
				do_SetStakeholderSplash(data);


			// Play splashes
			splashPlayer.Do_PlaySplashes(do_CheckIsLoggedIn);
		}
		private void do_SetStakeholderSplash(Texture2D texture)
		{
			// Set texture to raw image
			stakeholderImage.texture = texture;

			// Scale correctly
			Vector2 canvasSize = fullResolutionRectT.rect.size;
			Vector2 imageSize = new Vector2(texture.width, texture.height);
			// Fits the image inside the canvas keeping aspect: 1920x1080 canvas and 1000x1000
			// image gives scale 1.08, 1080x1080.
			float scale = Mathf.Min(canvasSize.x / imageSize.x, canvasSize.y / imageSize.y);
			stakeholderImage.rectTransform.sizeDelta = imageSize * scale;
		}

		// Login logic after splash screen
		private void do_CheckIsLoggedIn()
		{
			// Destroy splash player, in case we were just checking the version!
			if (splashPlayer != null)
				Destroy(splashPlayer.gameObject);

			// Do authentication stuff
			if (Singleton<LoginStarter>.Instance.isLoggedIn)
			{
				on_LoggedIn();
			}
			else
			{
				do_StartLoading();
			}
		}
		private async void do_StartLoading()
		{
			// Update localization
			await LocalizationManager.Do_LoadLocalization(true);

			// Disable spinner
			spinner.gameObject.SetActive(false);

			// Check if the game is fully updated
			if (await WindowsUpdateCheck.Do_CheckIsOnValidVersion() == false)
			{
				WindowsUpdateCheck.Do_OpenUpdateWindow();
				return;
			}

			// Do login
			Singleton<LoginStarter>.Instance.Do_LogIn(on_LoggedIn);
		}

		// Logged in
		private async void on_LoggedIn()
		{
			// Fetch data if we don't have it yet
			await SessionManager.Do_FetchData();

			// Setup dummy portf instance
			SingletonMonoBehaviour<PortfolioApp.PortfolioInstance>.Instance.SetupInstance(Singleton<LoginStarter>.Instance.loginInfo, SessionManager.user);

			// Log
			Analytics.Do_LogLoggedIn();
			Analytics.Do_PushLogs();

			// Load player save
			SaveFile saveFile = SessionManager.Get_PlayerSaveFile();
			do_LoadSaveFile(saveFile, LoadType.Barebones);

			// Load respective horse into portfolio
			on_SaveFileLoaded();
		}
		/// <summary>
		/// Runs after both direct and login paths; closes all windows before opening the save list
		/// so only it remains.
		/// </summary>
		private void on_SaveFileLoaded()
		{
			// Enable option screen
			optionsPopupButton.gameObject.SetActive(true);

			// Return input
			ActionToken.Do_Return(ref inputToken);

			// Fade in
			fadeScreen.Do_FadeIn();

			// Start tour
			tourManager.Do_StartTour();

			// Start news
			newsPopup.Do_CheckNews();

			// Close all windows
			Singleton<WindowManager>.Instance.Do_CloseAll();

			// Load farming data window
			Singleton<WindowManager>.Instance.Do_AddWindow<Window_MainMenu_SaveGames>(false).Do_SetWindow();
		}
	}
}
