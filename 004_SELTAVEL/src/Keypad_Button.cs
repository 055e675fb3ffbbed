/*
 * A keypad key that shows its serialized character as its label and, when pressed, passes that
 * character to the callback set through Do_Subscribe.
 */
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	public class Keypad_Button : MonoBehaviour
	{
		// Serialized
		[SerializeField] private string character;
		[SerializeField] private TextMeshProUGUI tmp;
		[SerializeField] private MHUtils.MH_Button button;

		// Data
		private System.Action<string> onPressed;

		// Mono
		private void Awake()
		{
			// Setup button
			button.onButtonPressed.AddListener(on_ButtonPressed);

			// Visuals
			tmp.text = character;
		}
		/// <summary>
		/// Only one callback is kept; a later call replaces the earlier one.
		/// </summary>
		public void Do_Subscribe(System.Action<string> onPressed)
		{
			this.onPressed = onPressed;
		}

		// Button delegate
		private void on_ButtonPressed()
		{
			onPressed?.Invoke(character);
		}
	}
}
