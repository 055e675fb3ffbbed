/*
 * Plays whole-game scenarios from the menu, sending text commands to Program.Do_Command the way a
 * player's input arrives. do_Play logs out, loads the menu and lets a test try commands before
 * login. It then logs in, starts a new game and runs the test's check, and its finally block
 * always logs out again. do_Commands asserts that every command succeeds, while a direct
 * Do_Command call asserted false checks that an input was refused.
 */
using System;
using SELTAVEL;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SELTAVEL_GameTests : EngineTest
    {
        [Fact]
        public void The_menu_logs_in_starts_a_new_game_the_end_of_day_screen_lies_over_the_hud_and_the_second_day_begins()
        {
            do_Play(() =>
            {
                Assert.Equal(SceneLoader.gameScene, SceneManager.GetActiveScene().name);
                Assert.NotNull(SessionManager.user);
                Assert.Equal(0, TimeManager.Instance.CurrentDay);
                Assert.Null(GameObject.Find("endOfDayScreen"));
                // Waiting 150 steps takes the first day to its end, so the end-of-day screen is
                // open.
                do_Commands("wait 150");
                // That screen covers the HUD's end-day button, so a click on it must be refused.
                Assert.False(Program.Do_Command("click endDayButton"));
                do_Commands("click endOfDayScreen/continueButton", "wait 5");
                Assert.Equal(1, TimeManager.Instance.CurrentDay);
                Assert.True(TimeManager.Instance.CurrentTime.Get_IsAfter(GameTime.DayStartTime));
            });
        }

        [Fact]
        public void Input_reaches_what_a_player_reaches_and_nothing_else()
        {
            do_Play(() =>
            {
                // The tile template must not be found as an active object.
                Assert.Null(GameObject.Find("tilePrefab"));
                do_Commands("click Instance_House(Clone)", "wait 1");
                Assert.NotNull(GameObject.Find("Window_House(Clone)"));
                Assert.Null(GameObject.Find("Window_Computer(Clone)"));
                // While the house window is open, clicks on a building behind it and on the mute
                // button must both be refused.
                Assert.False(Program.Do_Command("click Instance_Shed(Clone)"));
                Assert.False(Program.Do_Command("click MuteButton/button"));
                // Closing the window frees the shed for a click, and the shed's window replaces
                // the house's.
                do_Commands("click Window_House(Clone)/closeButton", "wait 2", "click Instance_Shed(Clone)", "wait 1");
                Assert.NotNull(GameObject.Find("Window_Shed(Clone)"));
                Assert.Null(GameObject.Find("Window_House(Clone)"));
                do_Commands("click Window_Shed(Clone)/closeButton", "wait 2");

                Vector2 position = CameraControls.Instance.Get_CameraPosition();
                float zoom = CameraControls.Instance.Get_ZoomPercentage();
                // Holding W for one step and scrolling two steps must move the camera and change
                // its zoom.
                do_Commands("key W 1", "scroll 2");
                Assert.NotEqual(position, CameraControls.Instance.Get_CameraPosition());
                Assert.NotEqual(zoom, CameraControls.Instance.Get_ZoomPercentage());
            }, "click loginButton");
        }

        /// <summary>
        /// Logs in with the seed user through the menu (after the commands given, typed into the empty login window)
        /// and starts a new game, then runs the check; the session lives for the whole run, as in the game, so each
        /// test starts and ends logged out.
        /// </summary>
        internal static void do_Play(Action check, params string[] beforeLogin)
        {
            // Logging out first stops a session from an earlier test from skipping the login
            // windows.
            do_LogOut();
            using IDisposable standIns = GameScenes.Do_StartStandIns();
            try
            {
                GameScenes.Do_Register();
                SceneManager.LoadScene(SceneLoader.menuScene);
                do_Commands("wait 10", "click defaultButton", "wait 1");
                // Every pre-login command must be refused, and the next line checks that none of
                // them logged a user in.
                foreach (string line in beforeLogin) Assert.False(Program.Do_Command(line), line);
                Assert.Null(SessionManager.user);
                do_Commands("type usernameInputField student", "type passwordInputField hooi-en-stro", "click loginButton",
                    "wait 5", "click okayButton", "wait 1", "click newGameButton", "wait 5");
                check();
            }
            finally
            {
                // Cleared in case the test pointed the game at a web server, so later tests do not
                // inherit it.
                Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", null);
                do_LogOut();
            }
        }

        internal static void do_Commands(params string[] lines)
        {
            // The command text is the assert message, so a failure names the command that did not
            // run.
            foreach (string line in lines) Assert.True(Program.Do_Command(line), line);
        }

        internal static void do_LogOut()
        {
            Telrevia.DataCraft.Lib.DCLib.Instance.SignOut();
            // user is a static property, so null is passed both as the target and as the value.
            typeof(SessionManager).GetProperty(nameof(SessionManager.user)).SetValue(null, null);
        }
    }
}
