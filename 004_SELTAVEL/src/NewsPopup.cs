using System.Collections;
using MHUtils;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace SELTAVEL
{
	/// <summary>
	/// Shape of the downloaded news JSON; identifier decides whether it was already seen.
	/// </summary>
	[System.Serializable]
	public class News
	{
		public string identifier;
		public string message;
		public string buttonText1;
		public string buttonText2;
		public string urlToOpen;
	}
	/// <summary>
	/// Fetches a news message and opens it once per identifier; the corner button reopens it
	/// anytime.
	/// </summary>
	public class NewsPopup : MonoBehaviour
	{
		// Static data
		private const string prefKey = "news_identifier";
		private const string url = "https://downloads.studio.example/stable-success/NewsPopup.txt";

		// Serialized
		[SerializeField] private MH_Button newsButton;
		[SerializeField] private News testNews;
		[SerializeField] private string newsJson;

		// Private
		private News news;
		private bool isOpen;
		private void Awake()
		{
			newsButton.onButtonPressed.AddListener(on_NewsButton);
			newsButton.gameObject.SetActive(false);
		}

		// Open newspopup
		public async void Do_CheckNews()
		{
			// Fetch news
			string data = await Awaitables.Do_Download(url, 5);
			// An empty or failed download leaves the button hidden.
			if (string.IsNullOrWhiteSpace(data))
				return;

			// Convert to object. If invalid return
			News newNews = JsonUtility.FromJson<News>(data);
			Debug.Log(newNews.identifier);
			if (newNews == null)
				return;

			// Enable in corner of main window
			news = newNews;
			newsButton.gameObject.SetActive(true);

			// Return if identifier is matching
			if (PlayerPrefs.HasKey(prefKey))
				if (PlayerPrefs.GetString(prefKey) == newNews.identifier)
					return;

			// Open window
			do_OpenPopup();
		}

		[Button("Test")]
		protected void do_Test()
		{
			news = testNews;
			do_OpenPopup();
		}
		[Button("To Json")]
		protected void on_ToJson()
		{
			newsJson = JsonUtility.ToJson(testNews);
		}
		[Button("Clear prefs")]
		protected void do_ClearPrefs()
		{
			PlayerPrefs.DeleteKey(prefKey);
		}

		/// <summary>
		/// isOpen stops the button from stacking popups while one is shown.
		/// </summary>
		private void do_OpenPopup()
		{
			// Catch double calls
			if (isOpen)
				return;

			// Return if we have a null object
			if (news == null)
				return;

			// Update identifier
			PlayerPrefs.SetString(prefKey, news.identifier);

			// Analytics
			Analytics.Do_LogNewsOpened(news.identifier);

			// Open popup with data
			Window_Popup window = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Popup>(false);
			isOpen = true;
			// No second label means a single-button popup with no No callback.
			if (string.IsNullOrEmpty(news.buttonText2)) // Open with only one button
				window.Do_SetWindow(LocString.SKIP(news.message), LocString.SKIP(news.buttonText1), on_Yes);
			else
				window.Do_SetWindow(LocString.SKIP(news.message), LocString.SKIP(news.buttonText1), on_Yes, LocString.SKIP(news.buttonText2), on_No); // Open with two buttons

			// Local delegate
			void on_Yes()
			{
				// Reset reference
				isOpen = false;

				// Break if no url is given
				if (string.IsNullOrEmpty(news.urlToOpen))
					return;

				// Open in browser
				Application.OpenURL(news.urlToOpen);
			}
			void on_No()
			{
				isOpen = false;
			}
		}
		private void on_NewsButton()
		{
			do_OpenPopup();
		}

		private IEnumerator routine_CheckNews()
		{
			UnityWebRequest unityWebRequest = UnityWebRequest.Get(url);

			// Start sending request
			float startTime = Time.time;
			unityWebRequest.SendWebRequest();

			// Wait for response
			while (!unityWebRequest.isDone)
			{
				yield return null;

				// Timeout
				if (Time.time - startTime > 5)
				{
					Debug.LogError("Timeout after 5 seconds for reading NewsPopup.txt from downloads.studio.example");
					break;
				}
			}

			// Handle response
			string s = unityWebRequest.result.ToString();
		}
	}
}
