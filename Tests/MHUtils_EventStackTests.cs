/*
 * Checks that EventStack saves each event to disk as soon as it is added and posts the saved
 * events in one batch to a local WebServer about sixty seconds after a scene load. Saved events
 * are cleared only when the server accepts them. The constructor points ENGINE_WEB_SERVER at the
 * server and empties the static stack, and Dispose undoes both. get_SavedCount reads the save file
 * itself, so it counts what persisted, not what sits in memory.
 */
using System;
using System.Linq;
using System.Reflection;
using CustomNamespace;
using MHUtils;
using MHUtils.MHE;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using WebStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 003: the event stack keeps events on disk and posts them in a batch to the web stand-in, reached through
    /// ENGINE_WEB_SERVER; a refused batch stays on disk and goes on the next try.
    /// </summary>
    public class MHUtils_EventStackTests : EngineTest, IDisposable
    {
        readonly WebServer server = WebServer.Start(port: 0);

        public MHUtils_EventStackTests()
        {
            // The event stack reads the server address from this variable.
            Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", server.url);
            SceneManager.Do_RegisterScene("EventStackTest", () => { });
            // The stack lives for the whole run, as in the game: events that other tests logged are dropped first.
            ((SavedEvents)typeof(EventStack).GetField("events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).savedEvents.Clear();
        }

        void IDisposable.Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", null);
            // Runs the base class teardown after the server and variable are gone.
            Dispose();
        }

        static int get_SavedCount()
        {
            SavedEvents saved = new SavedEvents();
            SaveManager.Do_Load("eventstack", ref saved);
            return saved.savedEvents.Count;
        }

        [Fact]
        public void Events_posted_in_a_batch_reach_the_server()
        {
            EventStack.Do_AddEvent("QuestFinished", "quest", new[] { new EventValue("quest", 7) });
            EventStack.Do_AddEvent("HorseSold", "horse", new[] { new EventValue("price", 1200), new EventValue("days", 3) });
            // Each added event is on disk at once, before any post.
            Assert.Equal(2, get_SavedCount());

            SceneManager.LoadScene("EventStackTest");
            EngineLoop.Do_RunSeconds(59f);
            Assert.Equal(0, server.postCount);
            // No post at 59 seconds and one post by 61 seconds: the batch goes out about sixty
            // seconds after the scene load.
            EngineLoop.Do_RunSeconds(2f);

            Assert.Equal(1, server.postCount);
            var events = server.Get_Events().Select(e => Newtonsoft.Json.Linq.JObject.Parse(e)).ToList();
            Assert.Equal(new[] { "QuestFinished", "HorseSold" }, events.Select(e => (string)e["Type"]));
            // The server receives values as strings, so 1200 arrives as "1200".
            Assert.Equal("1200", (string)events[1]["Values"][0]["Value"]);
            Assert.Equal(0, get_SavedCount());
        }

        [Fact]
        public void Refused_events_stay_on_disk_and_go_on_the_next_try()
        {
            server.refuseEvents = true;
            EventStack.Do_AddEvent("LoggedIn", "login", Enumerable.Empty<EventValue>());
            SceneManager.LoadScene("EventStackTest");
            EngineLoop.Do_RunSeconds(61f);

            // The refused post still counts as one, but it delivers nothing and the event stays
            // saved.
            Assert.Equal(1, server.postCount);
            Assert.Empty(server.Get_Events());
            Assert.Equal(1, get_SavedCount());

            server.refuseEvents = false;
            EventStack.Do_AddEvent("PushLogs", "push", Enumerable.Empty<EventValue>());
            EngineLoop.Do_RunSeconds(60f);

            Assert.Equal(2, server.postCount);
            // The next post, sixty seconds later, carries the kept event first, then the new one.
            Assert.Equal(new[] { "LoggedIn", "PushLogs" }, server.Get_Events().Select(e => (string)Newtonsoft.Json.Linq.JObject.Parse(e)["Type"]));
            Assert.Equal(0, get_SavedCount());
        }
    }
}
