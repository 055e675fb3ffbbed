/*
 * Collects a username and password and hands them to the login handler's callback. Do_SetWindow
 * prepares the form for each attempt. The value-change listeners keep the login button enabled
 * only while both fields hold non-blank text. Pressing the button or submitting the password field
 * closes the window and invokes the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MHUtils;
using TMPro;
using static Telrevia.Unity.Auth.LoginHandlers.Password;

namespace SELTAVEL
{
    public class Window_Menu_Login_PasswordFlow : Window
    {
        [UnityEngine.Header("Login Password Flow")]
        [UnityEngine.SerializeField]
        private TMP_InputField usernameInputField = default;
        [UnityEngine.SerializeField]
        private TMP_InputField passwordInputField = default;
        [UnityEngine.SerializeField]
        private MHUtils.MH_Button loginButton = default;
        [UnityEngine.SerializeField]
        private GameObject networkErrorMessage = default;
        [UnityEngine.SerializeField]
        private GameObject otherErrorMessage = default;
        [UnityEngine.SerializeField]
        private GameObject isRetryMessage = default;



        private PasswordGrantLoginHandler.LoginSubmittedCallback callback;



        protected override void Awake()
        {
            base.Awake();           
            usernameInputField.onValueChanged.AddListener(on_ValueChanged);
            passwordInputField.onValueChanged.AddListener(on_ValueChanged);
            passwordInputField.onSubmit.AddListener(on_Submit);
            loginButton.onButtonPressed.AddListener(on_Submit);           
        }



        /// <summary>
        /// Called for each attempt. The password is cleared but the username is kept, so a retry
        /// needs only the password typed again. The button starts disabled until on_ValueChanged
        /// sees both fields filled.
        /// </summary>
        public void Do_SetWindow(PasswordGrantLoginHandler.LoginSubmittedCallback callback, bool isRetry)
        {
            UnityEngine.Debug.Log(isRetry);

            this.callback = callback;
            passwordInputField.text = string.Empty;
            loginButton.Do_SetInputEnabled(false);
            networkErrorMessage.SetActive(false);
            otherErrorMessage.SetActive(false);
            isRetryMessage.SetActive(isRetry);

            // Focus goes to the first field that still needs input.
            if (string.IsNullOrWhiteSpace(usernameInputField.text))
            {
                usernameInputField.Select();
            }
            else
            {
                passwordInputField.Select();
            }
        }



        private void on_ValueChanged(string s)
        {
            loginButton.Do_SetInputEnabled(!string.IsNullOrWhiteSpace(usernameInputField.text) && !string.IsNullOrWhiteSpace(passwordInputField.text));
        }



        private void on_Submit(string s)
        {
            on_Submit();
        }
        private void on_Submit()
        {
            UnityEngine.Debug.Log("Is submitting");

            // The window closes before the callback runs, and the third argument is always passed
            // as null.
            do_Close();
            callback?.Invoke(usernameInputField.text, passwordInputField.text, null);
        }



        /// <summary>
        /// Tab moves focus from the username field to the password field only; from the password
        /// field it does nothing here.
        /// </summary>
        private void Update()
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
            {
                if (usernameInputField.isFocused)
                {
                    passwordInputField.Select();
                }
            }
        }
    }
}
