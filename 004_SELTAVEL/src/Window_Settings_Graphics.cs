/*
 * Lets the player change the display mode with a toggle and a slider. When the window is shown,
 * both controls and the label are synced from Screen.fullScreenMode. The toggle applies a staged
 * mode change spread over several frames, while the slider maps its 0..1 value straight onto a
 * FullScreenMode enum index.
 */
using MHUtils;
using TMPro;
using UnityEngine;

namespace SELTAVEL
{
	public class Window_Settings_Graphics : Window
	{
		/// <summary>
		/// Highest enum index the slider can reach; it is a float so the division in Do_ShowWindow
		/// is not integer division.
		/// </summary>
		private const float maxOptionIndex = 3;

		[SerializeField] MH_Toggle windowedToggle;
		[SerializeField] MH_Slider windowedSlider;
		[SerializeField] TextMeshProUGUI windowedText;

		protected override void Awake()
		{
			base.Awake();
			windowedToggle.onToggled.AddListener(on_WindowedToggled);
			windowedSlider.onSlideValue.AddListener(on_WindowedSlider);
		}

		public override void Do_ShowWindow(bool delay, bool animateFromUp)
		{
			base.Do_ShowWindow(delay, animateFromUp);

			windowedToggle.Do_SetSelected(Screen.fullScreenMode == FullScreenMode.MaximizedWindow, true, false);
			windowedToggle.Do_SetInputEnabled(true);

			int modeIndex = (int) Screen.fullScreenMode;
			// FullScreenWindow (index 1) puts the slider at 1/3; index 3 puts it at the far end.
			windowedSlider.Do_SetNormalizedValue(modeIndex / maxOptionIndex);
			windowedText.text = Screen.fullScreenMode.ToString();
		}

		private async void on_WindowedToggled(bool isWindowed)
		{
			if(isWindowed)
			{
				windowedText.text = "Windowed";

				Screen.fullScreen = true;
				Screen.fullScreenMode = FullScreenMode.Windowed;

				// Waits five frames after the first mode change before applying the second one.
				for(int i = 0; i < 5; i++)
				{
					await Awaitable.NextFrameAsync();
				}
				
				Screen.fullScreen = false;
				Screen.fullScreenMode = FullScreenMode.Windowed;

				DisplayInfo displayInfo = Screen.mainWindowDisplayInfo;
				// After leaving full screen, moves the main window to the origin of its current
				// display.
				await Screen.MoveMainWindowTo(ref displayInfo, Vector2Int.zero);
			}
			else
			{
				windowedText.text = "Full screen";
				
				Screen.fullScreen = true;
				Screen.fullScreenMode = FullScreenMode.Windowed;
			
				for(int i = 0; i < 5; i++)
				{
					await Awaitable.NextFrameAsync();
				}

				Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
			}
		}

		private void on_WindowedSlider(float value)
		{
			// For example, 0.5 × 3 = 1.5 rounds to 2, while 0.4 × 3 = 1.2 rounds to 1.
			Screen.fullScreenMode = (FullScreenMode) Mathf.RoundToInt(value * maxOptionIndex);

			windowedText.text = Screen.fullScreenMode.ToString();
		}
	}
}
