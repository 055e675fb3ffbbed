/*
 * Drives the menu scene with Player commands and checks five things: the splash, the empty save
 * listing with its camera tour, the options quit, the device-code login and a judged lesson's
 * unlock. Each test runs inside do_RunMenu, which logs out, resets the session's game mode,
 * registers the scenes, loads the menu and then hands control to the test body. Command scripts
 * are strings joined with '|' and split into single commands for SELTAVEL_GameTests.do_Commands.
 * This lets the shared login script be extended by concatenation. The ENGINE_WEB_SERVER variable,
 * which the device test reads to reach the web page, is cleared when each run ends.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using SELTAVEL;
using Telrevia.DataCraft.Unity.Api;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary> The menu scene from the Player's start: splash, options, save listing, tour, device login; a judged lesson's unlock. </summary>
    public class SELTAVEL_MenuTests : EngineTest
    {
        /// <summary>
        /// Waits 10 so the splash and menu are past, since the splash test finds the login button
        /// only after 6. It then opens the default login, types the student's credentials, logs in,
        /// waits 5 and dismisses the confirmation with okayButton.
        /// </summary>
        const string login = "wait 10|click defaultButton|wait 1|type usernameInputField student|type passwordInputField hooi-en-stro|click loginButton|wait 5|click okayButton|wait 1";

        /// <summary>
        /// Splitting on '|' means scripts compose by string concatenation, as the lesson test does
        /// with login + "|click newGameButton|wait 5".
        /// </summary>
        static void do_Commands(string lines) => SELTAVEL_GameTests.do_Commands(lines.Split('|'));

        /// <summary>
        /// Fails the test with an exception when no active object has that name, because
        /// GameObject.Find then returns null.
        /// </summary>
        static string get_Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

        /// <summary> Runs the Player's menu scene with its stand-ins, logged out, as at the program's start. </summary>
        static void do_RunMenu(Action test)
        {
            // Logging out first makes the menu open at its login rather than with an earlier
            // test's session.
            SELTAVEL_GameTests.do_LogOut();
            // The game mode is a private static field, so it outlives scenes; it is set back to
            // GameMode.NONE by reflection for each run.
            typeof(GameSession).GetField("sessionGameMode", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, GameMode.NONE);
            using IDisposable standIns = GameScenes.Do_StartStandIns();
            try
            {
                GameScenes.Do_Register();
                SceneManager.LoadScene(SceneLoader.menuScene);
                // The test body runs against the loaded menu and drives it only through commands
                // and finds.
                test();
            }
            finally
            {
                // Runs even when the test fails, so no later test picks up this run's web server
                // address.
                Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", null);
            }
        }

        [Fact]
        public void The_downloaded_splash_plays_before_the_login_opens()
        {
            // The splash flag is static and private; setting it to false by reflection makes the
            // splash play again in this test whatever ran before.
            typeof(MainMenuManager).GetField("hasPlayedSplashes", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            do_RunMenu(() =>
            {
                do_Commands("wait 1");
                // After one wait the downloaded image, 16 pixels wide, is on screen and the
                // login's default button is not yet present.
                Assert.Equal(16, GameObject.Find("stakeholderImage").GetComponent<UnityEngine.UI.RawImage>().texture.width);
                Assert.Null(GameObject.Find("defaultButton"));
                // Six waits in all: the splash has closed and the login has appeared.
                do_Commands("wait 5");
                Assert.Null(GameObject.Find("stakeholderImage"));
                Assert.NotNull(GameObject.Find("defaultButton"));
            });
        }

        [Fact]
        public void The_menu_of_a_fresh_data_folder_tours_lists_no_save_and_its_options_popup_quits()
        {
            do_RunMenu(() =>
            {
                do_Commands(login);
                // EngineTest gave this class a fresh data folder, so there is no save and clicking
                // continue is refused.
                Assert.False(Program.Do_Command("click Window_MainMenu_SaveGames(Clone)/continueButton"));
                // The camera position is taken now so the next wait shows the menu's tour moving
                // the camera.
                Vector2 position = CameraControls.Instance.Get_CameraPosition();
                do_Commands("wait 2");
                Assert.NotEqual(position, CameraControls.Instance.Get_CameraPosition());

                do_Commands("click optionsPopupButton|wait 1|click Window_OptionsPopup(Clone)/quitButton");
                Assert.True(Application.isQuitRequested);
            });
        }

        [Fact]
        public void The_device_page_refuses_a_wrong_password_and_its_approval_completes_the_login()
        {
            do_RunMenu(() =>
            {
                // The backup button starts the device flow, which shows the page URL and a code
                // after a wait.
                do_Commands("wait 10|click backupButton|wait 1");
                string code = get_Text("codeText");
                Assert.Equal(DataCraftServer.deviceUrl, get_Text("urlText"));
                using HttpClient http = new HttpClient();
                // The device page is reached on the web server whose base address this run placed
                // in ENGINE_WEB_SERVER.
                string page = Environment.GetEnvironmentVariable("ENGINE_WEB_SERVER") + "/device";
                // Posts the shown code, the student name and the given password as a form and
                // returns the status code, blocking on Result.
                int post(string password) => (int)http.PostAsync(page, new FormUrlEncodedContent(new Dictionary<string, string>
                    { ["code"] = code, ["username"] = "student", ["password"] = password })).Result.StatusCode;

                // A wrong password gets 403. The handler keeps polling until approval or expiry,
                // so five waits later the code is still shown.
                Assert.Equal(403, post("haver"));
                do_Commands("wait 5");
                Assert.NotNull(GameObject.Find("codeText"));
                // The correct password gets 200; the handler's next poll finds the token and the
                // save listing opens.
                Assert.Equal(200, post("hooi-en-stro"));
                do_Commands("wait 5");
                Assert.NotNull(GameObject.Find("Window_MainMenu_SaveGames(Clone)"));
            });
        }

        [Fact]
        public void A_lesson_judged_at_60_shows_its_unlock_at_the_next_days_start_and_grants_its_boost()
        {
            do_RunMenu(() =>
            {
                // Logs in and starts a new game before the latest round is judged at 60 for the
                // lesson with this app identifier.
                do_Commands(login + "|click newGameButton|wait 5");
                DataCraftServer.Do_JudgeLatestRound("student", 60, "9111e501363f4c87820e54f0341b02ba");
                // Judging does not show the unlock during the day.
                Assert.Null(GameObject.Find("Window_LessonUnlock(Clone)"));
                // Waits out the day, continues past the end-of-day screen, and the unlock window
                // shows the lesson's title.
                do_Commands("wait 150|click endOfDayScreen/continueButton|wait 5");
                Assert.Equal("SWOT-analyse", get_Text("titleText"));
                // Money is read before continuing, so the boost shows as a difference of exactly
                // 20000.
                int money = FinanceManager.Instance.Money;
                do_Commands("click Window_LessonUnlock(Clone)/continueButton|wait 2");
                Assert.Equal(money + 20000, FinanceManager.Instance.Money);
            });
        }
    }
}
