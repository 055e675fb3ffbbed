/*
 * Opens the options popup window through the window manager whenever the serialized button is
 * pressed.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	public class MainMenuButton : MonoBehaviour
	{
		[SerializeField] private MHUtils.MH_Button button;

		private void Awake()
		{
			button.onButtonPressed.AddListener(on_ButtonPressed);
		}
		private void on_ButtonPressed()
		{
			Singleton<WindowManager>.Instance.Do_AddWindow<Window_OptionsPopup>(false);
		}
	}
}
