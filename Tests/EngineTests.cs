/*
 * Pins the engine behaviour the game relies on: the order of lifecycle messages, destroyed objects
 * comparing equal to null, coroutine waits measured in game time, and Instantiate deep-copying a
 * hierarchy. A single Probe component records every message it receives, and each test compares
 * that record after driving EngineLoop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> The engine rules that the game's code rests on. </summary>
    public class EngineTests : EngineTest
    {
        /// <summary>
        /// Appends the name of each lifecycle message to calls as it arrives, so a test can assert
        /// the exact order.
        /// </summary>
        class Probe : MonoBehaviour
        {
            public readonly List<string> calls = new List<string>();
            public Probe other;
            void Awake() => calls.Add("Awake");
            void OnEnable() => calls.Add("OnEnable");
            void Start() => calls.Add("Start");
            void Update() => calls.Add("Update");
            void OnDisable() => calls.Add("OnDisable");
            void OnDestroy() => calls.Add("OnDestroy");
            /// <summary>
            /// Adds "Waited" only after the given number of seconds of game time has passed.
            /// </summary>
            public IEnumerator routine_wait(float seconds) { yield return new WaitForSeconds(seconds); calls.Add("Waited"); }
        }

        [Fact]
        public void Messages_come_in_the_engine_order_and_a_destroyed_object_reads_as_null()
        {
            Probe probe = new GameObject("probe").AddComponent<Probe>();
            // Awake and OnEnable run inside AddComponent itself. Start and the first Update wait
            // for the next frame.
            Assert.Equal(new[] { "Awake", "OnEnable" }, probe.calls);
            EngineLoop.Do_Frame();
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, probe.calls);
            probe.gameObject.SetActive(false);
            EngineLoop.Do_Frame();
            Assert.Equal("OnDisable", probe.calls[^1]);

            Object.Destroy(probe.gameObject);
            // The overloaded == reports a destroyed object as null straight after Destroy,
            // although the C# reference still reads its calls list.
            Assert.True(probe == null);
            Assert.Equal("OnDestroy", probe.calls[^1]);
            Assert.Null(Object.FindFirstObjectByType<Probe>());
        }

        [Fact]
        public void A_coroutine_waits_for_game_time()
        {
            Probe probe = new GameObject("probe").AddComponent<Probe>();
            probe.StartCoroutine(probe.routine_wait(0.5f));
            EngineLoop.Do_RunSeconds(0.25f);
            Assert.DoesNotContain("Waited", probe.calls);
            // After 0.25 + 0.5 = 0.75 seconds in total, the 0.5 second wait has ended.
            EngineLoop.Do_RunSeconds(0.5f);
            Assert.Contains("Waited", probe.calls);
        }

        [Fact]
        public void Instantiate_copies_the_tree_and_points_inner_references_into_the_copy()
        {
            Probe parent = new GameObject("parent").AddComponent<Probe>();
            Probe child = new GameObject("child").AddComponent<Probe>();
            child.transform.SetParent(parent.transform);
            parent.other = child;

            Probe copy = Object.Instantiate(parent);
            Assert.NotSame(parent, copy);
            // A field that points inside the copied tree is redirected to the matching object in
            // the copy, not left pointing at the original child.
            Assert.Same(copy.transform.Find("child").GetComponent<Probe>(), copy.other);
            Assert.NotSame(child, copy.other);
            Assert.Equal(new[] { "Awake", "OnEnable" }, copy.calls);
        }
    }
}
