/*
 * Runs a code-entry pad. Key buttons append characters to a list, and the slots show them. Enter
 * joins them and compares the result with the password given to Do_SetKeypad. A colour flash then
 * calls the unlock or cancel callback, and the raycast blocker stops input while it plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
	public class Keypad : MonoBehaviour
	{
		// Serialized
		[SerializeField] private TextMeshProUGUI[] inputText;
		[SerializeField] private Keypad_Button[] characterButtons;
		[SerializeField] private MHUtils.MH_Button deleteKey;
		[SerializeField] private MHUtils.MH_Button enterKey;
		[SerializeField] private MHUtils.MH_Button closeButton;
		[SerializeField] private GameObject raycastBlocker;

		// Data
		private string password = string.Empty;
		/// <summary>
		/// Each entry is one key's string, so the joined input is compared as plain concatenation,
		/// with no length limit on what is typed.
		/// </summary>
		private List<string> input = new List<string>();
		private Action onUnlocked;
		private Action onCancelled;

		// Mono
		private void Awake()
		{
			// Subscribe
			deleteKey.onButtonPressed.AddListener(on_DeleteKey);
			enterKey.onButtonPressed.AddListener(on_EnterKey);
			closeButton.onButtonPressed.AddListener(on_CloseButton);
			foreach (Keypad_Button button in characterButtons)
				button.Do_Subscribe(on_Input);


			// Set view just in case
			do_SetInputText();
		}

		// Input
		public void Do_SetKeypad(string password, Action onUnlocked, Action onCancelled)
		{
			// Set data
			this.password = password;
			this.onUnlocked = onUnlocked;
			this.onCancelled = onCancelled;

			// Remove raycast blocker
			raycastBlocker.SetActive(false);
		}

		// View
		private void do_SetInputText()
		{
			// Slots beyond the typed count show "-"; characters past the slot count are stored and
			// compared but never shown.
			for (int i = 0; i < inputText.Length; i++)
				inputText[i].text = i < input.Count ? input[i] : "-";
		}
		private void do_InputFeedback(Color colorFeedback, Action onComplete)
		{
			// Enable raycast blocker
			raycastBlocker.SetActive(true);

			// Success animation 
			Color startColor = inputText.First().color;
			Color color;
			// The colour eases to the feedback colour over 0.2s, then back over 0.3s. Only after
			// both does the blocker lift and the callback run, about half a second after Enter.
			StartCoroutine(Coroutines.Lerp(
				delegate (float f)
				{
					color = Color.Lerp(startColor, colorFeedback, f);
					foreach (TextMeshProUGUI txt in inputText)
						txt.color = color;
				},
				0.2f,
				EaseType.EaseOut,
				CalculateType.Delayed,
				delegate ()
				{
					// Continue animation
					StartCoroutine(Coroutines.Lerp(
					delegate (float f)
					{
						color = Color.Lerp(colorFeedback, startColor, f);
						foreach (TextMeshProUGUI txt in inputText)
							txt.color = color;
					},
					0.3f,
					EaseType.EaseInOut,
					CalculateType.Delayed,
					delegate ()
					{
						raycastBlocker.SetActive(false);
						onComplete?.Invoke();
					}
					));
				}));

		}

		// Listeners
		private void on_DeleteKey()
		{
			// Break if no input
			if (input.Count == 0)
				return;

			// Remove input character
			do
			{
				// At least one entry is removed, then removal repeats while four or more remain;
				// from five entries it goes down to three.
				input.RemoveAt(input.Count - 1);
			} while (input.Count >= 4);
			do_SetInputText();
		}
		private void on_EnterKey()
		{
			// Build current
			string keypadInput = string.Empty;
			foreach (string character in input)
				keypadInput += character;

			// Check for success
			if (keypadInput == password)
				do_InputFeedback(Color.green, onUnlocked);
			else
			{
				// A wrong code runs the same cancel callback as the close button, so the caller
				// cannot tell the two apart.
				do_InputFeedback(Color.red, onCancelled);
			}
		}
		/// <summary>
		/// The blocker is turned on and never turned off here, so the pad stays blocked until
		/// Do_SetKeypad runs again.
		/// </summary>
		private async void on_CloseButton()
		{
			raycastBlocker.SetActive(true);
			await Awaitable.WaitForSecondsAsync(0.3f);
			onCancelled?.Invoke();
		}
		private void on_Input(string character)
		{
			input.Add(character);
			do_SetInputText();
		}
	}
}
