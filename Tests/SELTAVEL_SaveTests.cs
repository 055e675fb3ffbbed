/*
 * Tests the save system on a bare GameManagerBase subclass whose protected load is opened as a
 * simulated load. A state written with Get_Save is passed through byte serialization and loaded
 * into a new manager. It is then compared as JSON, leaving out the info entry. An older save that
 * lacks values keeps their defaults. The session save is stored for each user and returned through
 * DataCraftServer logins. do_LoadGame resets the engine loop before creating each manager. do_Wait
 * runs the loop until an Awaitable completes and then surfaces its result or exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SELTAVEL;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Unity.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> The save system: a game's state written by the game manager and read back, older saves, the session's save. </summary>
    public class SELTAVEL_SaveTests : EngineTest
    {
        /// <summary> The game manager base, its load opened for the test. </summary>
        public class SaveGame : GameManagerBase
        {
            /// <summary>
            /// Loads with LoadType.Simulated; the first test passes null and gets the starting
            /// state.
            /// </summary>
            public void Do_Load(SaveFile saveFile) => do_LoadSaveFile(saveFile, LoadType.Simulated);
        }

        static SaveGame do_LoadGame(SaveFile saveFile)
        {
            // The engine loop is reset before the new manager is made, so the managers read
            // afterwards belong to this load.
            EngineLoop.Do_Reset();
            SaveGame game = new GameObject("game").AddComponent<SaveGame>();
            game.Do_Load(saveFile);
            return game;
        }

        /// <summary> The save as JSON, without its info entry (which carries the time it was made). </summary>
        static string get_Json(SaveFile saveFile) => Encoding.UTF8.GetString(SaveFile.Do_SerializeToBytes(
            new SaveFile(saveFile.Get_Categories().Where(c => c.Key != SaveFileInfo.dataKey))));

        [Fact]
        public void A_state_written_by_the_game_manager_is_read_back_the_same()
        {
            // A company name with quotes, a day change, a new ID and a delivered letter touch
            // several savables at once.
            SaveGame game = do_LoadGame(null);
            game.Do_ChangeCompanyName("Stal \"de Hoef\"");
            TimeManager.Instance.Do_SetToNextDay();
            // The last ID handed out; after the reload the next one must be exactly one higher.
            int lastID = IDGenerator.Instance.Get_NewID().Get_IntValue();
            ScheduleManager_Mail.Instance.Do_DeliverMail(new[] { new Letter(1, "Oma", new LocString("Localization_Grandma", "[LETTER]", "5")) });
            SaveFile written = game.Get_Save();

            // The save goes through bytes and back, then is loaded into a new manager.
            game = do_LoadGame(SaveFile.Do_DeserializeFromBytes(SaveFile.Do_SerializeToBytes(written)));
            // Saving again gives the same JSON once the time-bearing info entry is left out of
            // both sides.
            Assert.Equal(get_Json(written), get_Json(game.Get_Save()));
            Assert.Equal("Stal \"de Hoef\"", game.Get_CompanyName());
            Assert.Equal(1, TimeManager.Instance.CurrentDay);
            // Money stays at 25000, which nothing above changed.
            Assert.Equal(25000, FinanceManager.Instance.Money);
            Assert.Equal(lastID + 1, IDGenerator.Instance.Get_NewID().Get_IntValue());
            Letter letter = ScheduleManager_Mail.Instance.Get_DeliveredMail().Single();
            // Sender, status and the letter's single loc parameter survive the round trip.
            Assert.Equal(("Oma", LetterStatus.Delivered, "5"), (letter.SenderName, letter.Status, letter.Get_LocString().parameters.Single()));
        }

        [Fact]
        public void A_savable_missing_from_an_older_save_keeps_its_default()
        {
            SaveFile older = new SaveFile();
            // An older save holding only gamemanager's completed_lessons and the day.
            older.Do_AddData(new SaveFileData("gamemanager", new[] { new SaveFileValue("completed_lessons", "[\"les1\"]") }));
            older.Do_AddData(new SaveFileData(TimeManager.dataKey, new[] { new SaveFileValue("day", 3) }));

            EngineLoop.Do_Reset();
            SaveGame game = new GameObject("game").AddComponent<SaveGame>();
            // The default company name is read before the older save is loaded.
            string byDefault = game.Get_CompanyName();
            game.Do_Load(older);
            // The company name missing from the save keeps its default, while the day present in
            // the save is loaded as 3.
            Assert.Equal(byDefault, game.Get_CompanyName());
            Assert.Equal(3, TimeManager.Instance.CurrentDay);
            // completed_lessons is written back unchanged on the next save.
            game.Get_Save().Get_FirstSaveData("gamemanager", out SaveFileData data);
            Assert.Equal("[\"les1\"]", data.Get_Value("completed_lessons", ""));
        }

        [Fact]
        public void The_session_save_goes_to_the_users_node_and_comes_back_at_the_next_login()
        {
            // Points DataCraftServer at the seed folder under the project root, where the users
            // come from.
            Environment.SetEnvironmentVariable(DataCraftServer.seedPathSetting, Path.Combine(Application.projectRoot, "stubs", "DataCraft", "Seed"));
            try
            {
                do_Login("student", "hooi-en-stro");
                // A user with no save yet gets null.
                Assert.Null(SessionManager.Get_PlayerSaveFile());
                SaveFile saveFile = new SaveFile();
                saveFile.Do_AddData(new SaveFileData(TimeManager.dataKey, new[] { new SaveFileValue("day", 4) }));
                // The day is saved as 4 for the logged-in user.
                do_Wait(SessionManager.Do_Save(saveFile));

                // Another user sees no save, and the first user's next login brings back day 4
                // (read as the string "4") and a save date.
                do_Login("docent", "zadel-42");
                Assert.Null(SessionManager.Get_PlayerSaveFile());
                do_Login("student", "hooi-en-stro");
                Assert.True(SessionManager.Get_PlayerSaveFile().Get_FirstSaveData(TimeManager.dataKey, out SaveFileData data));
                Assert.Equal("4", data.Get_Value("day", ""));
                Assert.NotNull(SessionManager.user.SaveDate);
            }
            finally
            {
                // Cleared in finally, together with the sign-out, so later tests see neither the
                // seed nor the sign-in.
                Environment.SetEnvironmentVariable(DataCraftServer.seedPathSetting, null);
                DCLib.Instance.SignOut();
                // The session lives for the whole run; other tests start logged out.
                typeof(SessionManager).GetProperty(nameof(SessionManager.user)).SetValue(null, null);
            }
        }

        static void do_Login(string userName, string password)
        {
            // Signs in with the token from the password grant, then fetches the session's data,
            // which includes the user's save.
            DCLib.Instance.SignIn(DataCraftServer.Get_PasswordGrant(userName, password));
            do_Wait(SessionManager.Do_FetchData());
        }

        static void do_Wait(Awaitable awaitable)
        {
            // Allows at most 64 loop steps, failing if the work has not completed by then;
            // GetResult then throws any exception it ended with.
            Assert.True(EngineLoop.Do_RunUntil(() => awaitable.IsCompleted, 64));
            awaitable.GetAwaiter().GetResult();
        }
    }
}
