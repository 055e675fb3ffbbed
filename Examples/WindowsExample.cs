using System;
using System.Reflection;
using MHUtils;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Examples
{
    /// <summary>
    /// 003 window manager: opens a window from its prefab key (through Addressables), stacks a second one over it,
    /// and closes the second with its close button, back to the first.
    /// </summary>
    public static class WindowsExample
    {
        public static int Run()
        {
            // The prefabs the project would ship as addressable assets.
            Addressables.Do_RegisterPrefab("Window_Settings", () => do_BuildWindowPrefab("Window_Settings"));
            Addressables.Do_RegisterPrefab("Window_Confirm", () => do_BuildWindowPrefab("Window_Confirm"));

            GameObject canvas = new GameObject("WindowManager", typeof(RectTransform));
            canvas.SetActive(false);
            WindowManager manager = canvas.AddComponent<WindowManager>();
            set_Field(manager, "useAddressables", true);
            set_Field(manager, "isSingleton", true);
            canvas.SetActive(true);
            Console.WriteLine($"manager shown: {canvas.activeSelf}");

            Window settings = do_Open(manager, "Window_Settings");
            Console.WriteLine($"opened {settings.name}: {get_State(settings)}, manager shown: {canvas.activeSelf}");

            Window confirm = do_Open(manager, "Window_Confirm");
            Console.WriteLine($"stacked {confirm.name}: {get_State(confirm)}; under it {settings.name}: {get_State(settings)}");

            get_Field<MH_Button>(confirm, "closeButton").onButtonPressed.Invoke();
            EngineLoop.Do_RunSeconds(1f);
            bool confirmGone = confirm == null;
            Console.WriteLine($"closed the top window: {(confirmGone ? "destroyed" : "still there")}; back to {settings.name}: {get_State(settings)}");

            manager.Do_CloseActiveWindow();
            EngineLoop.Do_RunSeconds(1f);
            Console.WriteLine($"closed the last window: {(settings == null ? "destroyed" : "still there")}, manager shown: {canvas.activeSelf}");

            bool ok = confirmGone && settings == null && !canvas.activeSelf;
            Console.WriteLine(ok ? "windows example: OK" : "windows example: FAILED");
            return ok ? 0 : 1;
        }

        /// <summary> Opens the window of the key and runs the loop through its show animation. </summary>
        static Window do_Open(WindowManager manager, string key)
        {
            Awaitable<Window> open = manager.Do_AddWindowAsync<Window>(key);
            EngineLoop.Do_RunUntil(() => open.IsCompleted, 64);
            EngineLoop.Do_RunSeconds(1f);
            return open.GetAwaiter().GetResult();
        }

        static string get_State(Window window) => $"active {window.gameObject.activeInHierarchy}, alpha {get_Field<CanvasGroup>(window, "canvasGroup").alpha:0.##}";

        /// <summary> A window prefab as the editor would hold it: its key, and a close button that may be used. </summary>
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

        // The inspector's part: serialized fields set as a prefab would hold them.
        static void set_Field(object target, string name, object value) => get_FieldInfo(target, name).SetValue(target, value);
        static T get_Field<T>(object target, string name) => (T)get_FieldInfo(target, name).GetValue(target);
        static FieldInfo get_FieldInfo(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f) return f;
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
