/*
 * Shows a message window with either one confirm button or a yes/no pair, then sizes the panel to
 * fit the message. Each static Show overload asks the WindowManager singleton to add a
 * Window_Popup and calls the matching Do_SetWindow. Do_SetWindow sets the localized texts, stores
 * the callbacks, switches which buttons are visible, and calls do_BuildRect last. The okay button
 * shares on_Yes with the yes button, so the one-button layout keeps its callback in onYesButton.
 * Pressing any button closes the window first and then runs the stored callback.
 */
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;

namespace SELTAVEL
{
	public class Window_Popup : Window
	{
		private const string defaultFile = "Localization";
		private const string defaultYes = "[YES]";
		private const string defaultNo = "[NO]";
		private const string defaultOkay = "[OK]";
		/// <summary>
		/// Added to the clamped text height to give the whole panel height; a 300-unit text makes a
		/// 450-unit panel.
		/// </summary>
		private const float heightPadding = 150;
		/// <summary>
		/// The text area height is clamped between this value and maxHeight, so very short or very
		/// long messages do not resize the panel past these bounds.
		/// </summary>
		private const float minHeight = 100;
		private const float maxHeight = 900;


		[Header("Popup")]
		[SerializeField] TextMeshProUGUI text;
		[SerializeField] RectTransform textRectT;
		[SerializeField] RectTransform thisRectT;

		[SerializeField] LocalizationText messageText;

		[SerializeField] MH_Button yesButton;
		[SerializeField] LocalizationText yesText;
		[SerializeField] MH_Button noButton;
		[SerializeField] LocalizationText noText;

		[SerializeField] MH_Button okayButton;
		[SerializeField] LocalizationText okayText;

		[Space]
		[SerializeField] string testText;

		/// <summary>
		/// Runs for the yes button and also for the okay button, because both buttons call on_Yes.
		/// </summary>
		private System.Action onYesButton;
		/// <summary>
		/// Only the yes/no overload assigns this; the okay layout leaves it untouched but hides the
		/// no button.
		/// </summary>
		private System.Action onNoButton;

		protected override void Awake()
		{
			base.Awake();
			yesButton.onButtonPressed.AddListener(on_Yes);
			noButton.onButtonPressed.AddListener(on_No);
			
			// The okay button reuses on_Yes, which is why the single-button overloads store their
			// callback in onYesButton.
			okayButton.onButtonPressed.AddListener(on_Yes);
		}

		public void Do_SetWindow(LocString message)
		{
			Do_SetWindow(message, new LocString(defaultFile, defaultOkay), null);
		}

		public void Do_SetWindow(LocString message, System.Action onOkayButton)
		{
			Do_SetWindow(message, new LocString(defaultFile, defaultOkay), onOkayButton);
		}

		public void Do_SetWindow(LocString message, LocString okayButtonText, System.Action onOkayButton)
		{
			messageText.Do_SetText(message);

			// Stored as onYesButton because the okay button's listener is on_Yes.
			onYesButton = onOkayButton;

			okayButton.gameObject.SetActive(true);
			okayText.Do_SetText(okayButtonText);

			yesButton.gameObject.SetActive(false);
			noButton.gameObject.SetActive(false);

			// Called after the texts and button visibility are set, so the height is measured for
			// the current content.
			do_BuildRect();
		}

		public void Do_SetWindow(LocString message, System.Action onYesButton, System.Action onNoButton)
		{
			Do_SetWindow(message, new LocString(defaultFile, defaultYes), onYesButton, new LocString(defaultFile, defaultNo), onNoButton);
		}
		
		public void Do_SetWindow(LocString message, LocString yesButtonText, System.Action onYesButton, LocString noButtonText, System.Action onNoButton)
		{
			messageText.Do_SetText(message);

			this.onYesButton = onYesButton;
			this.onNoButton = onNoButton;

			yesButton.gameObject.SetActive(true);
			yesText.Do_SetText(yesButtonText);

			noButton.gameObject.SetActive(true);
			noText.Do_SetText(noButtonText);

			okayButton.gameObject.SetActive(false);

			do_BuildRect();
		}

		/// <summary>
		/// Inspector button that shows testText, with every "/r" removed, in the single okay-button
		/// layout.
		/// </summary>
		[Button("Test", EButtonEnableMode.Always)]
		protected void do_Test()
		{
			Do_SetWindow(LocString.SKIP(testText.Replace("/r", "")));
		}

		private void do_BuildRect()
		{
			float prefHeight = text.preferredHeight;
			// For example, a preferred height of 40 becomes 100 and 1200 becomes 900.
			prefHeight = Mathf.Clamp(prefHeight, minHeight, maxHeight);
			
			// Only the heights change; both rects keep their current widths.
			textRectT.sizeDelta = new Vector2(textRectT.sizeDelta.x, prefHeight);

			thisRectT.sizeDelta = new Vector2(thisRectT.sizeDelta.x, prefHeight + heightPadding);
		}

		private void on_Yes()
		{
			// The window starts closing before the callback runs, so a callback that opens another
			// popup does so after this one has closed.
			do_Close();

			onYesButton?.Invoke();
		}

		private void on_No()
		{
			do_Close();

			onNoButton?.Invoke();
		}

		public static Window_Popup Show(LocString message, bool destroyCurrentWindow = false)
		{
			// destroyCurrentWindow is passed on to Do_AddWindow; the configured window is returned
			// so callers can keep a reference.
			Window_Popup window = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Popup>(destroyCurrentWindow);
			window.Do_SetWindow(message);
			return window;
		}

		public static Window_Popup Show(LocString message, System.Action onOkayButton, bool destroyCurrentWindow = false)
		{
			Window_Popup window = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Popup>(destroyCurrentWindow);
			window.Do_SetWindow(message, onOkayButton);
			return window;
		}

		public static Window_Popup Show(LocString message, System.Action onYesButton, System.Action onNoButton, bool destroyCurrentWindow = false)
		{
			Window_Popup window = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Popup>(destroyCurrentWindow);
			window.Do_SetWindow(message, onYesButton, onNoButton);
			return window;
		}

		public static Window_Popup Show(LocString message, LocString yesButtonText, System.Action onYesButton, LocString noButtonText, System.Action onNoButton, bool destroyCurrentWindow = false)
		{
			Window_Popup window = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Popup>(destroyCurrentWindow);
			window.Do_SetWindow(message, yesButtonText, onYesButton, noButtonText, onNoButton);
			return window;
		}
	}
}
