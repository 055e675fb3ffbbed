/*
 * The game scene's HUD, cheat panel and warnings are driven here by typed Player commands through
 * do_Play and do_Commands, then checked against the engine's state. A command expected to fail
 * goes straight to Program.Do_Command, whose false return means the named object was absent or
 * took no input. The last test plays the game to send two bug reports, then resets the loop and
 * loads the viewer scene, so the viewer lists those two reports.
 */
using SELTAVEL;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.SELTAVEL_GameTests;

namespace Tests
{
    /// <summary> The game scene's HUD parts, the cheat panel and the bug report viewer scene, through the Player's commands. </summary>
    public class SELTAVEL_HudTests : EngineTest
    {
        /// <summary>
        /// Differences of this count measure how far the clock moved during a command.
        /// </summary>
        static int get_Steps() => TimeManager.Instance.CurrentTime.Get_TotalMinuteSteps();

        [Fact]
        public void Holding_times_two_runs_the_clock_twice_as_fast_the_shadows_follow_the_sun_and_a_pause_hides_the_buttons_till_the_hud_shows_them()
        {
            do_Play(() =>
            {
                GameObject buttons = GameObject.Find("FastForwardButtons");
                Vector4 morning = Shader.GetGlobalVector("_SunDir");
                int start = get_Steps();
                // The button is pressed and held for 15 seconds of game time, then released. The
                // accepted range leaves one minute step of slack.
                do_Commands("hold timesTwoButton 15");
                Assert.InRange(get_Steps() - start, 19, 20);
                Assert.Equal(1f, TimeManager.Instance.TimeMultiplier);
                Assert.True(Shader.GetGlobalVector("_SunDir").y > morning.y + 0.3f);

                do_Commands("click pauseTimeButton");
                Assert.False(buttons.activeSelf);
                // Start alone leaves the fast-forward buttons hidden. The HUD's fastForwardButton
                // calls their Do_ShowButtons, as wired in GameScenes.
                do_Commands("click startTimeButton", "click fastForwardButton");
                Assert.True(buttons.activeSelf);
            });
        }

        [Fact]
        public void Mute_sets_the_master_volume_the_focus_object_needs_a_near_zoomed_in_camera_and_graphics_settings_set_the_screen_mode()
        {
            do_Play(() =>
            {
                do_Commands("click MuteButton/button");
                Assert.Equal(0, PlayerPrefs.GetInt("Master_volume"));
                do_Commands("click MuteButton/button");
                Assert.Equal(100, PlayerPrefs.GetInt("Master_volume"));

                Assert.Null(GameObject.Find("focusObject"));
                // The focus object exists only while the camera is zoomed in near. Scrolling two
                // notches zooms in, and holding D for one second ends it.
                do_Commands("scroll 2");
                Assert.NotNull(GameObject.Find("focusObject"));
                do_Commands("key D 1");
                Assert.Null(GameObject.Find("focusObject"));

                // The number after the slider's name is the fraction across it that the click
                // lands on. At 1 (the far end) the mode is windowed, and at 0.33 it is a
                // full-screen window.
                do_Commands("click MainMenuButton", "wait 1", "click graphicsSettingsButton", "wait 1", "click windowedSlider 1");
                Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
                do_Commands("click windowedSlider 0.33");
                Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            });
        }

        [Fact]
        public void The_cheat_tree_opens_a_keypad_that_a_wrong_code_closes_and_058058_unlocks_money_and_lessons()
        {
            do_Play(() =>
            {
                // One wrong digit and enter close the keypad without opening the cheat window.
                do_Commands("click Env_CheatTree", "wait 1", "click key1", "click enterKey", "wait 1");
                Assert.Null(GameObject.Find("Window_Cheat(Clone)"));

                do_Commands("click Env_CheatTree", "wait 1");
                // Each digit has its own button, named key followed by the digit.
                foreach (char digit in "058058") do_Commands("click key" + digit);
                do_Commands("click enterKey", "wait 1");
                int money = FinanceManager.Instance.Money;
                do_Commands("click giveMoneyButton");
                Assert.Equal(money + 10000, FinanceManager.Instance.Money);
                do_Commands("click giveAllUnlocksButton", "wait 3");
                Assert.NotNull(GameObject.Find("Window_LessonUnlock(Clone)"));
            });
        }

        [Fact]
        public void Warnings_show_one_at_a_time_each_closed_by_its_button_after_2_s_and_the_last_closed_leaves_neither_text_nor_button()
        {
            do_Play(() =>
            {
                for (int i = 0; i < 2; i++)
                    NotificationManager.Instance.Do_AddNotification(new Notification(1, NotificationType.Warning, new LocString("Localization_Events", "[MAIL_ERROR_NOTIFICATION]")));
                // The first warning's close button takes no input before 2 seconds have passed, so
                // this click fails.
                Assert.False(Program.Do_Command("click closeWarningButton"));
                do_Commands("wait 3", "click closeWarningButton");
                Assert.NotNull(GameObject.Find("warningText"));
                // After the first warning closes, the second one shows. Closing it removes the
                // text and the button, so the final click finds nothing.
                do_Commands("wait 3", "click closeWarningButton");
                Assert.Null(GameObject.Find("warningText"));
                Assert.False(Program.Do_Command("click closeWarningButton"));
            });
        }

        [Fact]
        public void The_viewer_lists_the_reports_sent_from_the_game_over_its_buttons_keeps_one_handled_and_runs_its_save()
        {
            do_Play(() =>
            {
                do_Commands("click MainMenuButton", "wait 1");
                // Left as it is, the save toggle sends the save along, which the first report's
                // save run later relies on.
                do_Commands("click bugReportButton", "wait 1", "type inputField first", "click submitButton", "wait 2", "click okayButton", "wait 1");
                do_Commands("click bugReportButton", "wait 1", "click includeSaveFileToggle/button", "type inputField second", "click submitButton", "wait 2", "click okayButton", "wait 1");
            });
            EngineLoop.Do_Reset();
            GameScenes.Do_Register();
            SceneManager.LoadScene(GameScenes.bugReportViewerScene);
            // The viewer is built only after this login succeeds.
            do_Commands("wait 1", "click defaultButton", "wait 1", "type usernameInputField docent", "type passwordInputField zadel-42", "click loginButton", "wait 3");
            Assert.Equal(2, Object.FindObjectsByType<Window_BugReportViewer_Listing>(FindObjectsSortMode.None).Length);
            Assert.False(Program.Do_Command("click toggleHiddenButton"));

            // The second went without its save (the toggle switched off): nothing to run.
            do_Commands("click openSaveFileButton", "wait 3");
            Assert.Equal("SaveFile is null", GameObject.Find("messageText").GetComponent<TMPro.TMP_Text>().text);
            do_Commands("click okayButton", "wait 1");

            // The buttons found first belong to the second report's listing, as its missing save
            // showed. Marking it handled hides it, leaving only the first report.
            do_Commands("click setHandledButton", "wait 1");
            Window_BugReportViewer_Listing[] shown = Object.FindObjectsByType<Window_BugReportViewer_Listing>(FindObjectsSortMode.None);
            Assert.Equal("first", Assert.Single(shown).transform.Find("reportText").GetComponent<TMPro.TMP_Text>().text);

            // The first report's save builds its house in the scene, and the report button shows
            // its text.
            do_Commands("click openSaveFileButton", "wait 3", "click showReportButton", "wait 1");
            Assert.NotNull(GameObject.Find("Instance_House(Clone)"));
            Assert.Equal("first", GameObject.Find("messageText").GetComponent<TMPro.TMP_Text>().text);
        }
    }
}
