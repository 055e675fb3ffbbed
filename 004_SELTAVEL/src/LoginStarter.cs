using System;
using MHUtils;
using Telrevia.Unity.Auth;
using UnityEngine;
using static Telrevia.Unity.Auth.LoginHandlers.DeviceFlow;
using static Telrevia.Unity.Auth.LoginHandlers.Password;

namespace SELTAVEL
{
	/// <summary>
	/// Runs a login through the login windows: choose, password or device code, loading. On success the
	/// DataCraft client is connected as the user; on failure the choose window shows why.
	/// </summary>
	public class LoginStarter : Singleton<LoginStarter>
	{
		public enum LoginType
		{
			Password,
			DeviceFlow,
			ExternalBrowser,
			UniWebView
		}

		[SerializeField] private MHDataCraftClient dataCraftClient;

		private Window_Menu_Login_Loading loadingWindow;

		public LoginInfo loginInfo { get; private set; }
		public bool isLoggedIn => loginInfo != null;

		/// <summary>
		/// Web builds log in through the browser, mobile builds through a web view, the rest by
		/// typing the password in the game.
		/// </summary>
		public static LoginType Get_PreferredLoginType()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.WebGLPlayer:
					return LoginType.ExternalBrowser;
				case RuntimePlatform.Android:
				case RuntimePlatform.IPhonePlayer:
					return LoginType.UniWebView;
				default:
					return LoginType.Password;
			}
		}

		/// <summary>
		/// Already logged in calls back at once; otherwise the choose window starts the login.
		/// </summary>
		public void Do_LogIn(Action onLoggedIn)
		{
			if (isLoggedIn)
			{
				onLoggedIn?.Invoke();
				return;
			}

			Singleton<WindowManager>.Instance.Do_AddWindow<Window_Menu_Login_Choose>(false)?.Do_SetWindow(onLoggedIn);
		}

		/// <summary>
		/// The browser-based types have no handler of their own here: they run the device flow,
		/// whose window opens the browser on the code page.
		/// </summary>
		public void Do_LogIn(LoginType loginType, Action onLoggedIn)
		{
			do_StartLoading();

			if (loginType == LoginType.Password)
			{
				PasswordGrantLoginHandler handler = new PasswordGrantLoginHandler(on_CredentialsRequested);
				handler.StartLogin(info => on_LoggedIn(info, onLoggedIn), error => on_Failed(error, onLoggedIn));
			}
			else
			{
				DeviceFlowLoginHandler handler = new DeviceFlowLoginHandler(on_CodeReceived);
				handler.StartLogin(info => on_LoggedIn(info, onLoggedIn), error => on_Failed(error, onLoggedIn));
			}
		}

		private void on_CredentialsRequested(PasswordGrantLoginHandler.LoginSubmittedCallback submit, bool isRetry)
		{
			do_StopLoading();

			// The server is asked while the loading window shows.
			PasswordGrantLoginHandler.LoginSubmittedCallback submitWhileLoading = (userName, password, extraParameters) =>
			{
				do_StartLoading();
				submit(userName, password, extraParameters);
			};
			Singleton<WindowManager>.Instance.Do_AddWindow<Window_Menu_Login_PasswordFlow>(false)?.Do_SetWindow(submitWhileLoading, isRetry);
		}

		private void on_CodeReceived(string url, string code)
		{
			do_StopLoading();
			Singleton<WindowManager>.Instance.Do_AddWindow<Window_Menu_Login_DeviceFlow>(false)?.Do_SetWindow(url, code);
		}

		private void on_LoggedIn(LoginInfo info, Action onLoggedIn)
		{
			do_StopLoading();
			Singleton<WindowManager>.Instance.Do_CloseAll();

			dataCraftClient.Do_Connect(info);
			loginInfo = info;

			onLoggedIn?.Invoke();
		}

		private void on_Failed(LoginError error, Action onLoggedIn)
		{
			do_StopLoading();
			Singleton<WindowManager>.Instance.Do_CloseAll();

			FailureReason reason = error == LoginError.Connection ? FailureReason.InternetConnection
				: error == LoginError.Expired ? FailureReason.Expired : FailureReason.Refused;
			Window_Menu_Login_Choose window = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Menu_Login_Choose>(false);
			window?.Do_SetWindow(onLoggedIn);
			window?.Do_SetWindow(reason);
		}

		private void do_StartLoading()
		{
			if (loadingWindow == null)
			{
				loadingWindow = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Menu_Login_Loading>(false);
			}
		}

		private void do_StopLoading()
		{
			if (loadingWindow != null)
			{
				loadingWindow.Do_StopLoading();
			}
			loadingWindow = null;
		}
	}
}
