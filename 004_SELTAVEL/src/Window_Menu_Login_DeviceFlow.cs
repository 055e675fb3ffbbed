/*
 * Shows the device-login URL and code, passes the URL to FrankUtility.Do_Copy, and opens the URL
 * with the code added as a code query parameter.
 */
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class Window_Menu_Login_DeviceFlow : Window
    {
        [UnityEngine.Header("Login Device Flow")]
        [UnityEngine.SerializeField]
        private TextMeshProUGUI urlText = default;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI codeText = default;



        protected override void Awake()
        {
            base.Awake();                       
        }



        public void Do_SetWindow(string url, string code)
        {
            UnityEngine.Debug.Log(url);
            UnityEngine.Debug.Log(code);

            FrankUtility.Do_Copy(url);

            urlText.text = url;
            codeText.text = code;

            // The code is appended as given, with no encoding applied here.
            Application.OpenURL($"{url}?code={code}");
        }
    }
}
