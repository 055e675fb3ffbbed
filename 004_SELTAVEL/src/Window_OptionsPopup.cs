/*
 * Options popup whose visible buttons depend on context. Do_ShowWindow shows Quit only outside a
 * game on Windows, macOS or Linux players, and shows Main Menu only inside a game. It then
 * rebuilds the layout and resizes the window to fit. The remaining buttons open the bug reporter
 * and graphics settings windows through WindowManager, and Main Menu asks for confirmation before
 * stopping the session.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Window_OptionsPopup : Window
    {
        [UnityEngine.Header("Options Popup")]
        [UnityEngine.SerializeField]
        private RectTransform windowRectT = default;
        [UnityEngine.SerializeField]
        private SimpleLayout layout = default;
        [UnityEngine.SerializeField]
        private MH_Button quitButton = default;
        [UnityEngine.SerializeField]
        private MH_Button mainMenuButton = default;
        [UnityEngine.SerializeField]
        private MH_Button bugReportButton = default;
        [UnityEngine.SerializeField]
        private MH_Button graphicsSettingsButton = default;
        [UnityEngine.SerializeField]
        private VolumeControl volumeControl = default;



        protected override void Awake()
        {
            base.Awake();

            quitButton.onButtonPressed.AddListener(on_QuitButton);
            mainMenuButton.onButtonPressed.AddListener(on_MainMenuButton);
            bugReportButton.onButtonPressed.AddListener(on_BugReportButton);
            graphicsSettingsButton.onButtonPressed.AddListener(on_GraphicsSettingsButton);
        }

        public override void Do_ShowWindow(bool delay, bool animateFromUp)
        {
            base.Do_ShowWindow(delay, animateFromUp);

            bool isInGame = GameSession.isInGame;
            bool isStandalone = Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer;

            // On any other platform Quit stays hidden even outside a game.
            quitButton.gameObject.SetActive(!isInGame && isStandalone);
            mainMenuButton.gameObject.SetActive(isInGame);

            // The layout is rebuilt after the visibility changes so that hidden buttons take no
            // space.
            do_BuildLayout();
        }

        private void do_BuildLayout()
        {
            layout.BuildLayout();

            // The window keeps its width and takes the built layout's height plus 80, so a
            // 300-high layout gives a 380-high window.
            float height = layout.RectTransform.rect.height + 80;
            windowRectT.sizeDelta = new Vector2(windowRectT.sizeDelta.x, height);
        }



        private void on_QuitButton()
        {
            Application.Quit();
        }
        private void on_MainMenuButton()
        {
            // Confirming stops the game session; the second callback is empty, so declining does
            // nothing further here.
            Window_Popup.Show(
                new LocString("Localization_Menu", "[MENU_RETURN]"),
                () =>
                {
                    GameSession.Do_StopSession();
                },
                () => { });
        }
        private void on_BugReportButton()
        {
            MHUtils.Singleton<WindowManager>.Instance.Do_AddWindow<Window_BugReporter>();
        }
        private void on_GraphicsSettingsButton()
        {
            MHUtils.Singleton<WindowManager>.Instance.Do_AddWindow<Window_Settings_Graphics>();
        }
    }
}
