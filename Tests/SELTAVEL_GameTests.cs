using System;
using SELTAVEL;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SELTAVEL_GameTests : EngineTest
    {
        [Fact]
        public void The_menu_logs_in_starts_a_new_game_and_the_second_day_begins()
        {
            do_LogOut();
            using IDisposable standIns = GameScenes.Do_StartStandIns();
            try
            {
                GameScenes.Do_Register();
                SceneManager.LoadScene(SceneLoader.menuScene);
                foreach (string line in new[] { "wait 10", "click defaultButton", "wait 1", "type usernameInputField student",
                    "type passwordInputField hooi-en-stro", "click loginButton", "wait 5", "click newGameButton", "wait 5" })
                    Assert.True(Program.Do_Command(line), line);

                Assert.Equal(SceneLoader.gameScene, SceneManager.GetActiveScene().name);
                Assert.NotNull(SessionManager.user);
                Assert.Equal(0, TimeManager.Instance.CurrentDay);
                Assert.True(Program.Do_Command("wait 150"));
                Assert.True(Program.Do_Command("click endOfDayScreen/continueButton"));
                Assert.True(Program.Do_Command("wait 5"));
                Assert.Equal(1, TimeManager.Instance.CurrentDay);
                Assert.True(TimeManager.Instance.CurrentTime.Get_IsAfter(GameTime.DayStartTime));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", null);
                do_LogOut();
            }
        }

        /// <summary> The session lives for the whole run, as in the game; each test starts logged out. </summary>
        static void do_LogOut()
        {
            Telrevia.DataCraft.Lib.DCLib.Instance.SignOut();
            typeof(SessionManager).GetProperty(nameof(SessionManager.user)).SetValue(null, null);
        }
    }
}
