using System;
using System.IO;
using CustomNamespace;
using MHUtils;
using MHUtils.MHE;
using UnityEngine;
using UnityEngine.SceneManagement;
using WebStandIn;

namespace Examples
{
    /// <summary>
    /// 003 event stack: analytics events are kept on disk and posted in a batch once a minute after a scene change.
    /// The web stand-in (stubs/WebServer) runs in-process on 127.0.0.1 and ENGINE_WEB_SERVER sends the code's
    /// analytics host there. First the server refuses (the events stay on disk), then it accepts (they are removed).
    /// </summary>
    public static class EventStackExample
    {
        public static int Run()
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "eventstack-example-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", dataPath);
            using WebServer server = WebServer.Start(port: 0);
            Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", server.url);
            Console.WriteLine($"web stand-in on {server.url}; data in {dataPath}");

            EventStack.Do_AddEvent("GameSessionStart", "a new session", new[] { new EventValue("mode", "Career") });
            EventStack.Do_AddEvent("QuestFinished", "a quest was finished", new[] { new EventValue("quest", 3), new EventValue("reward", 250) });
            Console.WriteLine($"added 2 events; on disk: {get_SavedCount()}");

            server.refuseEvents = true;
            SceneManager.Do_RegisterScene("Game", () => { });
            SceneManager.LoadScene("Game");
            EngineLoop.Do_RunSeconds(61f);
            Console.WriteLine($"server refusing: {server.postCount} post(s) refused, recorded {server.Get_Events().Count}; on disk still: {get_SavedCount()}");
            bool kept = server.postCount == 1 && server.Get_Events().Count == 0 && get_SavedCount() == 2;

            server.refuseEvents = false;
            EngineLoop.Do_RunSeconds(60f);
            Console.WriteLine($"server accepting: {server.postCount} post(s) in all, recorded {server.Get_Events().Count}; on disk now: {get_SavedCount()}");
            foreach (string e in server.Get_Events()) Console.WriteLine("  recorded " + e);
            bool sent = server.Get_Events().Count == 2 && get_SavedCount() == 0;

            Directory.Delete(dataPath, true);
            bool ok = kept && sent;
            Console.WriteLine(ok ? "eventstack example: OK" : "eventstack example: FAILED");
            return ok ? 0 : 1;
        }

        static int get_SavedCount()
        {
            SavedEvents saved = new SavedEvents();
            SaveManager.Do_Load("eventstack", ref saved);
            return saved.savedEvents.Count;
        }
    }
}
