/*
 * Drives the menu login through its windows and checks the minimum-version gate. get_Field reads
 * the windows' non-public fields, get_PasswordWindow waits for exactly one password window, and
 * do_Submit fills in the name and password and clicks login. The login test submits a wrong
 * password and then the right one, and checks the retry window and the login callback. The version
 * test starts a local web server and sets environment variables that the update check reads,
 * clearing them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MHUtils;
using SELTAVEL;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Unity.Api;
using TMPro;
using WindowManager = SELTAVEL.WindowManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary> The menu's login through the login windows and the DataCraft stand-in, and the version check. </summary>
    public class SELTAVEL_LoginTests : EngineTest
    {
        static object get_Field(object target, string name)
        {
            // The loop walks up the base types because DeclaredOnly lookups, like plain GetField,
            // do not return private fields declared on a base class.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo f)
                    return f.GetValue(target);
            // A name found on no type in the chain is a test error.
            throw new ArgumentException(name);
        }

        static Window_Menu_Login_PasswordFlow get_PasswordWindow()
        {
            EngineLoop.Do_RunSeconds(1f);
            // Single() fails if no password window or more than one is open after the one-second
            // wait.
            return Singleton<WindowManager>.Instance.GetComponentsInChildren<Window_Menu_Login_PasswordFlow>().Single();
        }

        static void do_Submit(Window_Menu_Login_PasswordFlow window, string userName, string password)
        {
            ((TMP_InputField)get_Field(window, "usernameInputField")).text = userName;
            ((TMP_InputField)get_Field(window, "passwordInputField")).text = password;
            EventSystem.Do_Click(((MH_Button)get_Field(window, "loginButton")).gameObject);
        }

        [Fact]
        public void A_wrong_password_is_refused_and_the_password_window_shows_again_for_a_retry()
        {
            Environment.SetEnvironmentVariable(DataCraftServer.seedPathSetting, Path.Combine(Application.projectRoot, "stubs", "DataCraft", "Seed"));
            DCLib.Instance.SignOut();
            LoginStarter login = Singleton<LoginStarter>.Instance;
            bool loggedIn = false;

            // The callback only sets loggedIn, so the asserts below can tell whether a login has
            // finished.
            login.Do_LogIn(() => loggedIn = true);
            EngineLoop.Do_RunSeconds(1f);
            Window_Menu_Login_Choose choose = Singleton<WindowManager>.Instance.GetComponentsInChildren<Window_Menu_Login_Choose>().Single();
            EventSystem.Do_Click(((MH_Button)get_Field(choose, "defaultButton")).gameObject);

            Window_Menu_Login_PasswordFlow first = get_PasswordWindow();
            Assert.False(((GameObject)get_Field(first, "isRetryMessage")).activeSelf);
            do_Submit(first, "student", "haver");

            Window_Menu_Login_PasswordFlow retry = get_PasswordWindow();
            // A wrong password opens a new window rather than reusing the first, and only the new
            // one shows the retry message.
            Assert.NotSame(first, retry);
            Assert.True(((GameObject)get_Field(retry, "isRetryMessage")).activeSelf);
            Assert.False(login.isLoggedIn);
            Assert.False(loggedIn);

            do_Submit(retry, "student", "hooi-en-stro");
            // The callback has already run when the click returns, with no wait needed.
            Assert.True(loggedIn);
            Assert.Equal("student", login.loginInfo.UserName);
            Assert.Equal("u-student", DCLib.Instance.DefaultUserScopeId);
        }

        [Fact]
        public void A_version_below_the_minimum_on_the_download_server_is_refused()
        {
            using WebStandIn.WebServer server = WebStandIn.WebServer.Start();
            // The minimum version is taken from the server's own LatestVersion.txt, so the test
            // follows whatever that file holds.
            string minimum = File.ReadAllText(Path.Combine(server.folder, "stable-success", "LatestVersion.txt")).Trim();
            Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", server.url);
            try
            {
                Environment.SetEnvironmentVariable("ENGINE_APP_VERSION", minimum);
                // A version equal to the minimum passes, so the check is inclusive.
                Assert.True(get_IsValid());
                Environment.SetEnvironmentVariable("ENGINE_APP_VERSION", "0.9.9");
                Assert.False(get_IsValid());
            }
            finally
            {
                // Both variables are cleared even when an assert fails, so later tests use the
                // default server and version.
                Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", null);
                Environment.SetEnvironmentVariable("ENGINE_APP_VERSION", null);
            }

            static bool get_IsValid()
            {
                Awaitable<bool> check = WindowsUpdateCheck.Do_CheckIsOnValidVersion();
                Assert.True(EngineLoop.Do_RunUntil(() => check.IsCompleted, 64 * 10));
                return check.GetAwaiter().GetResult();
            }
        }
    }
}
