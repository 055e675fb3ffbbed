/*
 * Opens windows through WindowManager from keys that resolve to prefabs registered with
 * Addressables, then checks their stacking and closing. Only the top window is fully visible, and
 * a window below it returns to alpha 1 once the top one closes. The manager's object deactivates
 * when no window is open. Helpers build the manager and window prefabs while their objects are
 * inactive, so the private fields set by reflection are in place before Awake runs. do_Open waits
 * out the load and the open fade.
 */
using System;
using System.Reflection;
using MHUtils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Tests
{
    /// <summary> 003: the window manager opens windows from their prefab keys, stacks them and closes back. </summary>
    public class MHUtils_WindowTests : EngineTest
    {
        /// <summary>
        /// Sets useAddressables while the object is inactive, so the manager reads it when it
        /// wakes.
        /// </summary>
        WindowManager do_CreateManager()
        {
            GameObject canvas = new GameObject("WindowManager", typeof(RectTransform));
            canvas.SetActive(false);
            WindowManager manager = canvas.AddComponent<WindowManager>();
            set_Field(manager, "useAddressables", true);
            canvas.SetActive(true);
            return manager;
        }

        static Window do_Open(Awaitable<Window> open)
        {
            // Runs at most 64 frames for the load to complete, then one second for the open fade.
            Assert.True(EngineLoop.Do_RunUntil(() => open.IsCompleted, 64));
            EngineLoop.Do_RunSeconds(1f);
            return open.GetAwaiter().GetResult();
        }

        static float get_Alpha(Window window) => get_Field<CanvasGroup>(window, "canvasGroup").alpha;

        /// <summary>
        /// Builds a window prefab that answers to its key and can be closed by the user.
        /// </summary>
        static GameObject do_BuildWindowPrefab(string key)
        {
            GameObject prefab = new GameObject(key, typeof(RectTransform));
            prefab.SetActive(false);
            Window window = prefab.AddComponent<Window>();
            set_Field(window, "prefabKey", key);
            set_Field(window, "canBeManuallyClosed", true);
            prefab.SetActive(true);
            return prefab;
        }

        [Fact]
        public void Opens_a_window_from_its_key_stacks_a_second_and_closes_back_to_the_first()
        {
            Addressables.Do_RegisterPrefab("Window_First", () => do_BuildWindowPrefab("Window_First"));
            Addressables.Do_RegisterPrefab("Window_Second", () => do_BuildWindowPrefab("Window_Second"));
            WindowManager manager = do_CreateManager();
            // With no window open, the manager deactivates its own object once it starts.
            Assert.False(manager.gameObject.activeSelf);

            Window first = do_Open(manager.Do_AddWindowAsync<Window>("Window_First"));
            Assert.True(first.Get_IsMatch("Window_First"));
            Assert.Same(manager.transform, first.transform.parent);
            Assert.True(manager.gameObject.activeSelf);
            Assert.Equal(1f, get_Alpha(first), 3);

            Window second = do_Open(manager.Do_AddWindowAsync<Window>("Window_Second"));
            Assert.True(second.Get_IsMatch("Window_Second"));
            Assert.Equal(1f, get_Alpha(second), 3);
            // Opening a second window hides the first by setting its alpha to 0.
            Assert.Equal(0f, get_Alpha(first), 3);

            get_Field<MH_Button>(second, "closeButton").onButtonPressed.Invoke();
            EngineLoop.Do_RunSeconds(1f);
            // The closed window is destroyed, and the window below shows again.
            Assert.True(second == null);
            Assert.False(first == null);
            Assert.Equal(1f, get_Alpha(first), 3);

            manager.Do_CloseActiveWindow();
            EngineLoop.Do_RunSeconds(1f);
            Assert.True(first == null);
            // Closing the last window deactivates the manager again.
            Assert.False(manager.gameObject.activeSelf);
        }

        [Fact]
        public void A_load_completes_on_the_next_frame_and_a_type_name_key_serves_that_component()
        {
            var handle = Addressables.LoadAssetAsync<GameObject>("MHUtils.Window");
            // The load never completes inside the call; it completes on the next frame.
            Assert.False(handle.IsDone);
            EngineLoop.Do_Frame();
            Assert.True(handle.IsDone);
            Assert.NotNull(handle.Result.GetComponent<Window>());

            WindowManager manager = do_CreateManager();
            // With no key given, the window still loads, served from the type-name key shown
            // above.
            Window window = do_Open(manager.Do_AddWindowAsync<Window>());
            Assert.NotNull(window);
            Assert.True(manager.gameObject.activeSelf);
        }

        static void set_Field(object target, string name, object value) => get_FieldInfo(target, name).SetValue(target, value);
        static T get_Field<T>(object target, string name) => (T)get_FieldInfo(target, name).GetValue(target);
        /// <summary>
        /// Private fields of base classes are not returned by GetField on a derived type, so the
        /// loop climbs the chain.
        /// </summary>
        static FieldInfo get_FieldInfo(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f) return f;
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
