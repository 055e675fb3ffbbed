/*
 * A computer window with a start view and several program screens. A static instance lets
 * Do_OpenComputer reuse an open window, or add one through WindowManager and open the program
 * without animation. Showing the window takes HUD and game-button disable tokens, and Do_Destroy
 * returns them. Do_OpenProgram hides every screen and then shows the first one whose Program
 * matches.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.Events;

namespace SELTAVEL
{
    public class Window_Computer : Window
    {
        [Header("Computer")]
        [SerializeField]
        private MH_Button screenPowerButton;
        [SerializeField]
        private Computer_Start start;
        [SerializeField]
        private Computer_Screen[] computerPrograms;

        protected override void Awake()
        {
            base.Awake();
            // The newest window becomes the instance; OnDestroy clears it only if it still points
            // here, so destroying an older window doesn't unset a newer one.
            instance = this;

            // The screen power button closes the window.
            screenPowerButton.onButtonPressed.AddListener(on_CloseButton);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// On the first show only, the start view and every program are hidden instantly.
        /// </summary>
        private bool isFirstOpen = true;

        public override void Do_ShowWindow(bool delay, bool fromUp)
        {
            if (isFirstOpen)
            {
                isFirstOpen = false;
                start.Do_Hide(true);
                foreach (Computer_Screen program in computerPrograms)
                {
                    program.Do_HideScreen(true);
                }
            }

            // Tokens are stored in fields so Do_Destroy can return them.
            Singleton<GameHud>.Instance.disableTokenKeeper.Do_RefreshToken(ref disableHud);
            Singleton<GameButtons>.Instance.disableTokenKeeper.Do_RefreshToken(ref disableButtons);
            base.Do_ShowWindow(delay, fromUp);
        }

        private ActionToken disableHud;
        private ActionToken disableButtons;

        /// <summary>
        /// If no screen matches, every screen is left hidden.
        /// </summary>
        public void Do_OpenProgram(ComputerProgram program, bool instant)
        {
            foreach (Computer_Screen programScreen in computerPrograms)
            {
                programScreen.Do_HideScreen(instant);
            }

            foreach (Computer_Screen programScreen in computerPrograms)
            {
                if (programScreen.Program == program)
                {
                    Debug.Log("Found program: " + programScreen.gameObject.name);
                    Debug.Log(instant);
                    programScreen.Do_ShowScreen(instant);
                    Debug.Log(programScreen.gameObject.activeSelf);
                    return;
                }
            }
        }

        public override void Do_Destroy()
        {
            ActionToken.Do_Return(ref disableHud);
            ActionToken.Do_Return(ref disableButtons);
            base.Do_Destroy();
        }

        private static Window_Computer instance;

        /// <summary>
        /// An existing window switches program with instant set to false; a newly added window
        /// opens it with instant set to true.
        /// </summary>
        public static void Do_OpenComputer(ComputerProgram activeProgram)
        {
            if(instance != null)
            {
                instance.Do_OpenProgram(activeProgram, false);
            }
            else
            {
                Singleton<WindowManager>.Instance.Do_AddWindow<Window_Computer>(false).Do_OpenProgram(activeProgram, true);
            }
        }
    }
}
