/*
 * Keeps the chosen save and game mode for the length of a play session across scene loads.
 * Starting a session logs it and loads the game scene. Stopping it logs the elapsed time, clears
 * the state and returns to the menu scene.
 */
using UnityEngine;

namespace SELTAVEL {
    public static class GameSession {
        static System.DateTime sessionStartTime;
        static SaveFile sessionSaveFile;
        static GameMode sessionGameMode;

        public static bool isInGame => sessionGameMode != GameMode.NONE;
        public static bool isInDemo => sessionGameMode == GameMode.Demo;

        public static GameMode Get_GameMode() => sessionGameMode;

        /// <summary>
        /// Returns false when no session is active, but the out values are still set to the stored
        /// (empty) state.
        /// </summary>
        public static bool Get_SaveFile(out SaveFile saveFile, out GameMode gameMode) {
            saveFile = sessionSaveFile;
            gameMode = sessionGameMode;

            return gameMode != GameMode.NONE;
        }

        public static void Do_StartSession(
            SaveFile saveFile,
            GameMode gameMode
        ) {
            // A NONE mode changes no state and loads no scene.
            if (gameMode == GameMode.NONE) return;

            sessionStartTime = System.DateTime.UtcNow;
            sessionSaveFile = saveFile;
            sessionGameMode = gameMode;

            Analytics.Do_LogGameSessionStart(sessionStartTime, gameMode);
            Analytics.Do_PushLogs();

            SceneLoader.Do_LoadScene(SceneLoader.gameScene);
        }

        public static void Do_StopSession() {
            var currTime = System.DateTime.UtcNow;
            // The session length is measured from the UTC time stored when the session started.
            var timeSpan = currTime - sessionStartTime;
            var gameMode = sessionGameMode;

            sessionStartTime = default;
            sessionSaveFile = null;
            sessionGameMode = GameMode.NONE;

            Analytics.Do_ClearLogs();
            Analytics.Do_LogGameSessionEnd(timeSpan, gameMode);
            Analytics.Do_PushLogs();

            SceneLoader.Do_LoadScene(SceneLoader.menuScene);
        }
    }
}
