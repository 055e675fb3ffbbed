// Stand-in for the sign-in library (Telrevia.Unity.Auth): the password-grant and device-flow login handlers, which
// ask the DataCraft server stand-in (Telrevia.DataCraft.Unity.Api.DataCraftServer) for an access token.
using System;
using System.Collections.Generic;
using Telrevia.DataCraft.Unity.Api;
using UnityEngine;

namespace Telrevia.Unity.Auth
{
    /// <summary> A finished login. </summary>
    public class LoginInfo
    {
        public string AccessToken { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
    }

    public enum LoginError
    {
        /// <summary> The server could not be reached. </summary>
        Connection,
        /// <summary> The server refused (for example an unknown device code). </summary>
        Refused,
        /// <summary> A device code was not approved in time. </summary>
        Expired
    }

    public static class LoginHandlers
    {
        static LoginInfo get_Info(string token)
        {
            DataCraftServer.UserRecord user = DataCraftServer.Get_User(token);
            return new LoginInfo { AccessToken = token, UserName = user.UserName, DisplayName = user.DisplayName };
        }

        public static class Password
        {
            /// <summary>
            /// Asks the game for a user name and password (through the credentials callback), and asks again with
            /// isRetry set after a wrong password.
            /// </summary>
            public class PasswordGrantLoginHandler
            {
                /// <summary> The game hands in what the user typed; extraParameters are sent with the grant (none needed here). </summary>
                public delegate void LoginSubmittedCallback(string userName, string password, IDictionary<string, string> extraParameters);
                public delegate void CredentialsRequestedCallback(LoginSubmittedCallback submit, bool isRetry);

                readonly CredentialsRequestedCallback onCredentialsRequested;

                public PasswordGrantLoginHandler(CredentialsRequestedCallback onCredentialsRequested)
                {
                    this.onCredentialsRequested = onCredentialsRequested;
                }

                public void StartLogin(Action<LoginInfo> onLoggedIn, Action<LoginError> onFailed)
                {
                    LoginSubmittedCallback submit = null;
                    submit = (userName, password, extraParameters) =>
                    {
                        string token;
                        try { token = DataCraftServer.Get_PasswordGrant(userName, password); }
                        catch (DataCraftConnectionException) { onFailed?.Invoke(LoginError.Connection); return; }

                        if (token == null) onCredentialsRequested(submit, true);
                        else onLoggedIn?.Invoke(get_Info(token));
                    };
                    onCredentialsRequested(submit, false);
                }
            }
        }

        public static class DeviceFlow
        {
            /// <summary> Gets a code that the user enters at the device page, then polls until it is approved or expires. </summary>
            public class DeviceFlowLoginHandler
            {
                public float pollInterval = 2f;
                public float expiresAfter = 600f;

                readonly Action<string, string> onCodeReceived;

                /// <summary> onCodeReceived gets the page's url and the code. </summary>
                public DeviceFlowLoginHandler(Action<string, string> onCodeReceived)
                {
                    this.onCodeReceived = onCodeReceived;
                }

                public async void StartLogin(Action<LoginInfo> onLoggedIn, Action<LoginError> onFailed)
                {
                    try
                    {
                        string code = DataCraftServer.Do_RequestDeviceCode();
                        onCodeReceived?.Invoke(DataCraftServer.deviceUrl, code);
                        for (float waited = 0; waited < expiresAfter; waited += pollInterval)
                        {
                            await Awaitable.WaitForSecondsAsync(pollInterval);
                            string token = DataCraftServer.Get_DeviceToken(code);
                            if (token != null)
                            {
                                onLoggedIn?.Invoke(get_Info(token));
                                return;
                            }
                        }
                        onFailed?.Invoke(LoginError.Expired);
                    }
                    catch (DataCraftConnectionException) { onFailed?.Invoke(LoginError.Connection); }
                    catch (DataCraftRefusedException) { onFailed?.Invoke(LoginError.Refused); }
                }
            }
        }
    }
}
