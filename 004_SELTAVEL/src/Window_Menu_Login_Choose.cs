/*
 * Lets the player pick how to log in. The default button uses LoginStarter's preferred login type
 * and the backup button forces device flow. Both hand the callback stored by Do_SetWindow(Action)
 * to LoginStarter. After a failure, the Do_SetWindow(FailureReason) overload shows either the
 * connection error or the generic error.
 */
using System;
using MHUtils;
using static Telrevia.Unity.Auth.LoginHandlers;

namespace SELTAVEL
{
    public class Window_Menu_Login_Choose : Window
    {
        [UnityEngine.Header("Login Choose Flow")]
        [UnityEngine.SerializeField]
        private MHUtils.MH_Button defaultButton = default;
        [UnityEngine.SerializeField]
        private MH_Button backupButton = default;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject networkErrorMessage = default;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject otherErrorMessage = default;



        private Action onLoggedIn;



        protected override void Awake()
        {
            base.Awake();

            defaultButton.onButtonPressed.AddListener(on_DefaultButton);
            backupButton.onButtonPressed.AddListener(on_BackupButton);
        }



        /// <summary>
        /// Clears both error messages so that a fresh attempt starts without a leftover error.
        /// </summary>
        public void Do_SetWindow(Action onLoggedIn)
        {
            this.onLoggedIn = onLoggedIn;
            networkErrorMessage.SetActive(false);
            otherErrorMessage.SetActive(false);
        }



        /// <summary>
        /// Exactly one message is shown: the network one for InternetConnection and the other one
        /// for every other reason.
        /// </summary>
        public void Do_SetWindow(FailureReason failureReason)
        {
            networkErrorMessage.SetActive(failureReason == FailureReason.InternetConnection);
            otherErrorMessage.SetActive(failureReason != FailureReason.InternetConnection);
        }



        private void do_ChooseLoginType(LoginStarter.LoginType loginType)
        {
            // Only the two browser-based types close this window first; for any other type the
            // window stays open while LoginStarter runs.
            if (loginType == LoginStarter.LoginType.ExternalBrowser ||
                    loginType == LoginStarter.LoginType.UniWebView)
            {
                do_Close();
            }

            MHUtils.Singleton<LoginStarter>.Instance.Do_LogIn(loginType, onLoggedIn);
        }
        private void on_DefaultButton()
        {
            LoginStarter.LoginType loginType = LoginStarter.Get_PreferredLoginType();
            do_ChooseLoginType(loginType);
        }
        private void on_BackupButton()
        {
            do_ChooseLoginType(LoginStarter.LoginType.DeviceFlow);
        }
    }
}
