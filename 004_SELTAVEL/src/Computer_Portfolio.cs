using MHUtils;
using SELTAVEL.PortfolioApp;
using UnityEngine;

namespace SELTAVEL
{
	/// <summary>
	/// The portfolio program: holds the portfolio app and opens it each time it is shown. Its
	/// screenshot button closes the computer for the screenshot camera; the accepted shot waits in
	/// the image cache and the app attaches it to the lesson's newest round when the computer opens
	/// on the portfolio again.
	/// </summary>
	public class Computer_Portfolio : Computer_Screen
	{
		[Header("Portfolio")]
		[SerializeField] private PortfolioController portfolioController;
		[SerializeField] private MH_Button screenshotButton;

		protected override void Awake()
		{
			base.Awake();

			screenshotButton.onButtonPressed.AddListener(on_ScreenshotButton);
		}

		protected override void on_BeforeShow()
		{
			base.on_BeforeShow();
			do_OpenPortfolio();
		}

		private async void do_OpenPortfolio()
		{
			await portfolioController.OpenPortfolioAsync();
		}

		private void on_ScreenshotButton()
		{
			Singleton<WindowManager>.Instance.Do_CloseWindow(GetComponentInParent<Window_Computer>());
			Singleton<ScreenshotCamera>.Instance.Do_TakePortfolioScreenshot(on_Screenshotted);
		}

		/// <summary>
		/// A cancelled shot is null and caches nothing; a newer shot replaces one still waiting.
		/// </summary>
		private static void on_Screenshotted(Texture2D screenshot)
		{
			if (screenshot != null)
			{
				ImageCache.Get_CachedImage(PortfolioController.imageCacheKey, out _);
				ImageCache.Do_CacheImage(PortfolioController.imageCacheKey, screenshot);
			}
			Window_Computer.Do_OpenComputer(ComputerProgram.Portfolio);
		}
	}
}
