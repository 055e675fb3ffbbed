/*
 * Covers the Recycler, ApplicationEvents and MainCamera from the outside. The Recycler keeps one
 * pool per component type and one per string key. Store deactivates and detaches an object and
 * calls its Recycle, and Retrieve reactivates a pooled object under the given parent or
 * instantiates a new copy from the template. Each test starts from an empty scene, so pools left
 * by earlier tests are gone.
 */
using System.Collections.Generic;
using MHUtils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary> 003: the recycler hands back pooled objects per type and key; application events and the main camera. </summary>
    public class MHUtils_RecyclerTests : EngineTest
    {
        /// <summary>
        /// Counts its Recycle calls, so a test can tell a pooled object from a fresh copy.
        /// </summary>
        public class Pooled : MonoBehaviour, IRecyclable
        {
            public int recycled;
            public void Recycle() => recycled++;
        }

        public MHUtils_RecyclerTests()
        {
            // A scene load drops every pool, so objects the last test's reset destroyed are not handed back.
            SceneManager.Do_RegisterScene("RecyclerTest", () => { });
            SceneManager.LoadScene("RecyclerTest");
        }

        [Fact]
        public void Pooled_object_is_handed_back_per_type_and_key()
        {
            Pooled prefab = new GameObject("Prefab").AddComponent<Pooled>();
            Transform parent = new GameObject("Parent").transform;

            Pooled first = Recycler.Retrieve(prefab, parent);
            // The prefab serves only as a template; the first retrieve always instantiates a copy.
            Assert.NotSame(prefab, first);
            Recycler.Store(first);
            Assert.False(first.gameObject.activeSelf);
            Assert.Null(first.transform.parent);
            Assert.Equal(1, first.recycled);

            Pooled again = Recycler.Retrieve(prefab, parent);
            Assert.Same(first, again);
            Assert.True(again.gameObject.activeSelf);
            // A reused object goes back under the parent passed to Retrieve.
            Assert.Same(parent, again.transform.parent);

            Recycler.Store("key", again);
            Pooled byType = Recycler.Retrieve(prefab, parent);
            // Once stored under a key, the object is absent from the type pool, so the type
            // retrieve makes another copy.
            Assert.NotSame(again, byType);
            Assert.Same(again, Recycler.Retrieve("key", prefab, parent));

            GameObject plain = new GameObject("Plain");
            // A bare GameObject with no IRecyclable component can still be pooled under a key.
            Recycler.Store("plain", plain);
            GameObject retrieved = Recycler.Retrieve("plain", plain, parent);
            Assert.Same(plain, retrieved);
            // That key pool is empty again, so the same GameObject now serves as a template and a
            // copy comes back.
            Assert.NotSame(plain, Recycler.Retrieve("plain", plain, parent));
        }

        [Fact]
        public void MatchCount_and_pool_limit()
        {
            Pooled prefab = new GameObject("Prefab").AddComponent<Pooled>();
            List<Pooled> list = null;
            Recycler.MatchCount(4, ref list, prefab);
            Assert.Equal(4, list.Count);
            Pooled trimmed = list[3];
            // Trimming from four to one stores three objects, and the next retrieve gives back
            // list[3].
            Recycler.MatchCount(1, ref list, prefab);
            Assert.Single(list);
            Assert.Same(trimmed, Recycler.Retrieve(prefab));

            Recycler.CreateRecyclerData(typeof(Pooled), 1);
            Pooled[] array = { Recycler.Retrieve(prefab), Recycler.Retrieve(prefab), Recycler.Retrieve(prefab) };
            Pooled kept = array[0], dropped = array[1];
            // Stores every element and leaves the array empty. With a limit of one, the first
            // object stays pooled and the one after it is destroyed.
            Recycler.Store(ref array);
            Assert.Empty(array);
            Assert.True(kept != null);
            Assert.True(dropped == null);
        }

        [Fact]
        public void ApplicationEvents_forwards_pause_focus_and_quit()
        {
            List<string> heard = new List<string>();
            ApplicationEvents.Instance.onPause.AddListener(() => heard.Add("pause"));
            ApplicationEvents.Instance.onFocus.AddListener(() => heard.Add("focus"));
            ApplicationEvents.Instance.onQuit.AddListener(() => heard.Add("quit"));

            // Pause with false is forwarded as focus, not as a second pause.
            EngineLoop.Do_Broadcast("OnApplicationPause", true);
            EngineLoop.Do_Broadcast("OnApplicationPause", false);
            EngineLoop.Do_Broadcast("OnApplicationQuit");

            Assert.Equal(new[] { "pause", "focus", "quit" }, heard);
            Assert.Same(ApplicationEvents.Instance, ApplicationEvents.Instance);
        }

        [Fact]
        public void MainCamera_caches_the_camera_and_follows_the_scene()
        {
            Camera menu = new GameObject("Menu Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("Other Camera").AddComponent<Camera>();
            MainCamera.UpdateCam();
            // UpdateCam picks the camera tagged MainCamera and ignores the untagged one.
            Assert.Same(menu, MainCamera.Cam);

            SceneManager.Do_RegisterScene("CameraTest", () => new GameObject("Level Camera") { tag = "MainCamera" }.AddComponent<Camera>());
            SceneManager.LoadScene("CameraTest");
            Assert.Equal("Level Camera", MainCamera.Cam.name);

            Camera other = new GameObject("Screenshot Camera").AddComponent<Camera>();
            // Given a camera, UpdateCam caches it whether or not it carries the tag.
            MainCamera.UpdateCam(other);
            Assert.Same(other, MainCamera.Cam);
        }
    }
}
