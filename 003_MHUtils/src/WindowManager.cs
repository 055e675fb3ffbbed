/*
 * Keeps a stack of UI windows created as children of this object, from an inspector prefab list or
 * from Addressables, and animates them as they are pushed, replaced and popped. Every add path
 * resolves a prefab through get_ReferencedPrefab or get_AddressablePrefab, instantiates and
 * stretches it in do_CreateWindow, then hands it to do_SpawnWindow, which updates the windows list
 * and runs the transition. The last entry of windows is the active window; closing pops it and
 * slides the one below back in. do_ShowWindowManager and do_HideWindowManager activate, deactivate
 * and fade the darkening backdrop, and they share fadeVersion so only the newest fade takes
 * effect.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using System;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using NaughtyAttributes;

namespace MHUtils
{
    public class WindowManager : MonoBehaviour
    {
        /// <summary>
        /// The synchronous add and replace methods log this and return null whenever
        /// useAddressables is set, because an addressable load has to be awaited.
        /// </summary>
        private const string addressableError = "WindowManager uses addressables. Please use the Awaitable Do_AddWindow method.";

        /// <summary>
        /// Durations in seconds for transitions in and out; every animation and fade scales them,
        /// e.g. hideTime 0.3 at multiplier 0.5 gives 0.15 s in Do_CloseAll.
        /// </summary>
        private const float showTime = 0.4f;
        private const float hideTime = 0.3f;

        /// <summary>
        /// Static, so it is shared by every WindowManager and fires each time any of them pushes a
        /// window, before that window's transition starts.
        /// </summary>
        public static UnityEvent onWindowAdded { get; protected set; } = new UnityEvent();
        /// <summary>
        /// Assigned in Awake only when isSingleton is set; if several such managers wake, the last
        /// one wins.
        /// </summary>
        public static WindowManager Instance { get; protected set; }

        [SerializeField] protected bool isSingleton;
        [SerializeField] protected bool useAddressables;
        [SerializeField, HideIf("useAddressables"), Tooltip("If false, the prefab will be found through type checking. If true, the prefabs must have the type as the prefabkey.")]
        protected bool useTypeAsPrefabKey;
        [SerializeField, HideIf("useAddressables")] protected Window[] prefabs;
        [Space, SerializeField] protected CanvasGroup darkenImage;

        /// <summary>
        /// Window stack in opening order; the last entry is the active window that the replace
        /// checks and Do_CloseActiveWindow target.
        /// </summary>
        protected List<Window> windows = new List<Window>();

        /// <summary>
        /// Counter appended to each instantiated window's name; it only grows, so names stay
        /// distinct for this manager's lifetime.
        /// </summary>
        private int index;
        /// <summary>
        /// Fade token bumped by each show or hide; a running fade compares its captured copy to it
        /// and stops writing once a newer fade has begun.
        /// </summary>
        private int fadeVersion;

        /// <summary>
        /// Starts inactive with a transparent backdrop; the first pushed window reactivates the
        /// object through do_ShowWindowManager.
        /// </summary>
        protected virtual void Awake()
        {
            if (isSingleton)
            {
                Instance = this;
            }

            gameObject.SetActive(false);
            darkenImage.alpha = 0f;
        }

        /// <summary>
        /// Pushes a new window over the current one, which slides out but stays in the stack. The
        /// window is returned as soon as it exists while its transition keeps running; null comes
        /// back when no prefab matches.
        /// </summary>
        public T Do_AddWindow<T>() where T : Window
        {
            if (useAddressables)
            {
                Debug.LogError(addressableError);
                return default;
            }

            var prefab = get_ReferencedPrefab<T>();

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, false);

            return window;
        }

        /// <summary>
        /// Same push as Do_AddWindow&lt;T&gt;(), with the prefab looked up by key through
        /// Get_IsMatch.
        /// </summary>
        public T Do_AddWindow<T>(string prefabKey) where T : Window
        {
            if (useAddressables)
            {
                Debug.LogError(addressableError);
                return default;
            }

            var prefab = get_ReferencedPrefab<T>(prefabKey);

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, false);

            return window;
        }

        /// <summary>
        /// Resolves, creates and spawns exactly as Do_AddWindow&lt;T&gt;() does, with
        /// destroyCurrentWindow false.
        /// </summary>
        public T Do_AddWindowImmediate<T>() where T : Window
        {
            if (useAddressables)
            {
                Debug.LogError(addressableError);
                return default;
            }

            var prefab = get_ReferencedPrefab<T>();

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, false);

            return window;
        }

        public T Do_AddWindowImmediate<T>(string prefabKey) where T : Window
        {
            if (useAddressables)
            {
                Debug.LogError(addressableError);
                return default;
            }

            var prefab = get_ReferencedPrefab<T>(prefabKey);

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, false);

            return window;
        }

        /// <summary>
        /// Swaps the active window for a new one; the old window leaves the stack and is destroyed
        /// after its close animation. If currentWindow is not the top of the stack, the call logs
        /// an error and falls back to a plain push.
        /// </summary>
        public T Do_ReplaceWindow<T>(Window currentWindow) where T : Window
        {
            if (useAddressables)
            {
                Debug.LogError(addressableError);
                return default;
            }

            if(windows.LastOrDefault() != currentWindow)
            {
                Debug.LogError("Cannot replace current window. Invalid reference.");
                return Do_AddWindow<T>();
            }

            var prefab = get_ReferencedPrefab<T>();

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, true);

            return window;
        }

        public T Do_ReplaceWindow<T>(Window currentWindow, string prefabKey) where T : Window
        {
            if (useAddressables)
            {
                Debug.LogError(addressableError);
                return default;
            }

            if (windows.LastOrDefault() != currentWindow)
            {
                Debug.LogError("Cannot replace current window. Invalid reference.");
                return Do_AddWindow<T>();
            }

            var prefab = get_ReferencedPrefab<T>(prefabKey);

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, true);

            return window;
        }

        /// <summary>
        /// With useAddressables the prefab is loaded by address, otherwise taken from prefabs.
        /// destroyCurrentWindow true replaces whatever window is on top, without the reference
        /// check that Do_ReplaceWindowAsync does.
        /// </summary>
        public async Awaitable<T> Do_AddWindowAsync<T>(bool destroyCurrentWindow = false) where T : Window
        {
            var prefab = useAddressables
                ? await get_AddressablePrefab<T>()
                : get_ReferencedPrefab<T>();

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, destroyCurrentWindow);

            return window;
        }

        public async Awaitable<T> Do_AddWindowAsync<T>(string prefabKey, bool destroyCurrentWindow = false) where T : Window
        {
            var prefab = useAddressables
                ? await get_AddressablePrefab<T>(prefabKey)
                : get_ReferencedPrefab<T>(prefabKey);

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, destroyCurrentWindow);

            return window;
        }

        public async Awaitable<T> Do_AddWindowImmediateAsync<T>(bool destroyCurrentWindow = false) where T : Window
        {
            var prefab = useAddressables
                ? await get_AddressablePrefab<T>()
                : get_ReferencedPrefab<T>();

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, destroyCurrentWindow);

            return window;
        }

        public async Awaitable<T> Do_AddWindowImmediateAsync<T>(string prefabKey, bool destroyCurrentWindow = false) where T : Window
        {
            var prefab = useAddressables
                ? await get_AddressablePrefab<T>(prefabKey)
                : get_ReferencedPrefab<T>(prefabKey);

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, destroyCurrentWindow);

            return window;
        }

        /// <summary>
        /// When currentWindow is not on top, the fallback pushes through Do_AddWindowAsync, so the
        /// current window stays in the stack.
        /// </summary>
        public async Awaitable<T> Do_ReplaceWindowAsync<T>(Window currentWindow) where T : Window
        {
            if (windows.LastOrDefault() != currentWindow)
            {
                Debug.LogError("Cannot replace current window. Invalid reference.");
                return await Do_AddWindowAsync<T>();
            }

            var prefab = useAddressables
                ? await get_AddressablePrefab<T>()
                : get_ReferencedPrefab<T>();

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, true);

            return window;
        }

        public async Awaitable<T> Do_ReplaceWindowAsync<T>(Window currentWindow, string prefabKey) where T : Window
        {
            if (windows.LastOrDefault() != currentWindow)
            {
                Debug.LogError("Cannot replace current window. Invalid reference.");
                return await Do_AddWindowAsync<T>(prefabKey);
            }

            var prefab = useAddressables
                ? await get_AddressablePrefab<T>(prefabKey)
                : get_ReferencedPrefab<T>(prefabKey);

            var window = do_CreateWindow(prefab);
            do_SpawnWindow(window, true);

            return window;
        }

        /// <summary>
        /// Returns null for a null prefab, which is what a failed lookup yields. Otherwise
        /// instantiates under this transform and links the window to this manager before
        /// Do_PrepareWindow runs.
        /// </summary>
        protected virtual T do_CreateWindow<T>(T prefab) where T : Window
        {
            if(prefab == null)
            {
                return default;
            }

            var window = Instantiate(prefab, transform);
            window.Do_SetWindow(this);
            // e.g. the third window this manager creates gets the suffix " (2)".
            window.name += $" ({index})";
            index++;

            // Anchors 0..1 with zero offsets make the window's rect exactly cover its parent,
            // whatever the prefab's own layout.
            var rectTransform = window.GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            window.Do_PrepareWindow();

            return window;
        }

        /// <summary>
        /// async void: the list and onWindowAdded are updated before the first await, so callers
        /// see the new window in the stack at once, but nothing waits for its animation.
        /// </summary>
        protected async virtual void do_SpawnWindow(Window window, bool destroyCurrentWindow, float timeMultiplier = 0f)
        {
            // Captured before Add, so it is the window being covered, or null when the stack was
            // empty.
            var currentWindow = windows.LastOrDefault();
            windows.Add(window);
            onWindowAdded?.Invoke();

            // First window: there is nothing to move aside, so the manager is activated, the
            // backdrop fades in and the window plays the spawn animation.
            if (windows.Count == 1)
            {
                do_ShowWindowManager();
                await do_SpawnAnimation(window);
                return;
            }

            if (destroyCurrentWindow)
            {
                // Removed before awaiting, so during the close animation the stack already shows
                // the new window as the top.
                windows.Remove(currentWindow);

                await do_CloseAnimation(currentWindow);
                currentWindow.Do_Destroy();
            }
            else
            {
                // Not replacing: the covered window slides out but stays in the list, ready to
                // slide back in when the new one closes.
                await do_SlideOutAnimation(currentWindow);
            }

            // Starts only after the outgoing animation ends, so the transitions run one after
            // another: 0.3 s out, then 0.4 s in.
            await do_SlideInAnimation(window);
        }

        /// <summary>
        /// Pops a window; closing one that is not on top skips its close animation. Removal and the
        /// backdrop fade start before any await, so the stack is already updated when this returns.
        /// </summary>
        public async void Do_CloseWindow(Window window, bool immediate = false)
        {
            if (window == null)
            {
                return;
            }

            if(windows.Last() != window)
            {
                immediate = true;
            }

            windows.Remove(window);

            // Last window gone: the fade-out starts at once and runs alongside the close
            // animation; the object is deactivated when that fade ends.
            if (windows.Count == 0)
            {
                do_HideWindowManager();
            }

            if (!immediate)
            {
                await do_CloseAnimation(window);
            }

            window.Do_Destroy();

            if (windows.Count == 0)
            {
                return;
            }

            var nextWindow = windows.Last();
            await do_SlideBackInAnimation(nextWindow);
        }

        /// <summary>
        /// Closes the top window with its close animation; does nothing on an empty stack.
        /// </summary>
        public void Do_CloseActiveWindow()
        {
            if (windows.Count == 0)
            {
                return;
            }

            var window = windows.Last();
            Do_CloseWindow(window);
        }

        /// <summary>
        /// Empties the stack at once, then closes the windows from top to bottom at half speed with
        /// staggered starts.
        /// </summary>
        public async void Do_CloseAll()
        {
            if (this.windows.Count == 0)
            {
                return;
            }

            // The local array shadows the field, and the field is cleared immediately so calls
            // made during the animations see an empty stack.
            var windows = this.windows.ToArray();
            this.windows.Clear();
            float timeMultiplier = .5f;

            // index here is an array position and shadows the naming counter. Each window is
            // brought to the front so it draws above those still closing; all but the top one
            // slide back in first, and the bottom one (index 0) starts the backdrop fade before
            // its own close.
            async void doAnim(bool slideIn, int index)
            {
                windows[index].transform.SetAsLastSibling();

                if (slideIn)
                {
                    await do_SlideBackInAnimation(windows[index], timeMultiplier);
                }

                if(index == 0)
                {
                    do_HideWindowManager();
                }

                await do_CloseAnimation(windows[index], timeMultiplier);
                windows[index].Do_Destroy();
            }

            // Trace with three windows: i=0 closes the top (index 2) with no slide; i=1 starts
            // index 1 right away, then waits 0.15 s; i=2 starts index 0, which slides in for 0.2
            // s, fades out the backdrop, then closes.
            for (int i = 0; i < windows.Length; i++)
            {
                doAnim(i != 0, windows.Length - 1 - i);

                if (i != 0)
                {
                    await Awaitable.WaitForSecondsAsync(hideTime * timeMultiplier);
                }
            }
        }

        /// <summary>
        /// With useTypeAsPrefabKey the namespace-qualified type name becomes the key. Otherwise the
        /// first entry in prefabs that is a T, subclasses included, wins, so array order decides
        /// between matches; no match logs an error and returns null.
        /// </summary>
        protected T get_ReferencedPrefab<T>() where T : Window
        {
            if (useTypeAsPrefabKey)
            {
                var key = typeof(T).ToString();
                return get_ReferencedPrefab<T>(key);
            }

            foreach (var prefab in prefabs)
            {
                if (prefab is T result)
                {
                    return result;
                }
            }

            Debug.LogError($"WindowManager has not found prefab of type {typeof(T)}");
            return default;
        }

        /// <summary>
        /// A key match of the wrong type logs an error but the search goes on, so a later prefab
        /// with the same key and the right type is still returned; if none qualifies, the not-found
        /// error is logged as well.
        /// </summary>
        protected T get_ReferencedPrefab<T>(string prefabKey) where T : Window
        {
            foreach (var prefab in prefabs)
            {
                if (prefab.Get_IsMatch(prefabKey))
                {
                    if (prefab is T result)
                    {
                        return result;
                    }
                    else
                    {
                        Debug.LogError($"Prefab with key {prefabKey} is not of type {typeof(T)}");
                    }
                }
            }

            Debug.LogError($"WindowManager has not found prefab of type {typeof(T)}");
            return default;
        }

        /// <summary>
        /// The namespace-qualified type name serves as the Addressables key.
        /// </summary>
        protected async Awaitable<T> get_AddressablePrefab<T>() where T : Window
        {
            var key = typeof(T).ToString();

            return await get_AddressablePrefab<T>(key);
        }

        /// <summary>
        /// Loads the asset as a GameObject and returns its T component, which do_CreateWindow then
        /// instantiates as the prefab.
        /// </summary>
        protected async Awaitable<T> get_AddressablePrefab<T>(string prefabKey) where T : Window
        {
            var loadHandle = Addressables.LoadAssetAsync<GameObject>(prefabKey);
            await loadHandle.Task;

            return loadHandle.Result.GetComponent<T>();
        }

        /// <summary>
        /// Each animation lasts showTime or hideTime times timeMultiplier. The in animations use
        /// EaseOut with showTime, the out ones EaseIn with hideTime; this spawn animation differs
        /// from slide-in by using the Back calculation.
        /// </summary>
        protected virtual async Awaitable do_SpawnAnimation(Window window, float timeMultiplier = 1f)
        {
            await window.Do_Animate(showTime * timeMultiplier, EaseType.EaseOut, CalculateType.Back, new Vector2(0, -50), Vector2.zero, new Vector3(0.9f, 0.9f, 1), Vector3.one, 0, 2);
        }

        protected virtual async Awaitable do_SlideInAnimation(Window window, float timeMultiplier = 1f)
        {
            await window.Do_Animate(showTime * timeMultiplier, EaseType.EaseOut, CalculateType.Cubic, new Vector2(100, -20), Vector2.zero, new Vector3(0.9f, 0.9f, 1f), Vector3.one, 0f, 2f);
        }

        /// <summary>
        /// do_SlideInAnimation with the first vector's x negated; its first vector and scale equal
        /// the second ones passed in do_SlideOutAnimation.
        /// </summary>
        protected virtual async Awaitable do_SlideBackInAnimation(Window window, float timeMultiplier = 1f)
        {
            await window.Do_Animate(showTime * timeMultiplier, EaseType.EaseOut, CalculateType.Cubic, new Vector2(-100, -20), Vector2.zero, new Vector3(0.9f, 0.9f, 1f), Vector3.one, 0f, 2f);
        }

        protected virtual async Awaitable do_SlideOutAnimation(Window window, float timeMultiplier = 1f)
        {
            await window.Do_Animate(hideTime * timeMultiplier, EaseType.EaseIn, CalculateType.Cubic, Vector2.zero, new Vector2(-100, -20), Vector3.one, new Vector3(0.9f, 0.9f, 1), 1, 0);
        }

        /// <summary>
        /// Same as do_SlideOutAnimation except that the second vector is (0, 50) instead of (-100,
        /// -20).
        /// </summary>
        protected virtual async Awaitable do_CloseAnimation(Window window, float timeMultiplier = 1f)
        {
            await window.Do_Animate(hideTime * timeMultiplier, EaseType.EaseIn, CalculateType.Cubic, Vector2.zero, new Vector2(0, 50), Vector3.one, new Vector3(0.9f, 0.9f, 1), 1, 0);
        }

        /// <summary>
        /// The object is activated before the null check, so the manager shows even without a
        /// backdrop. The lambda drops lerp steps once fadeVersion has moved on, so a hide started
        /// during this fade takes over the alpha.
        /// </summary>
        protected virtual async void do_ShowWindowManager()
        {
            gameObject.SetActive(true);
            var version = ++fadeVersion;
            if (darkenImage == null)
            {
                return;
            }

            await Awaitables.Do_FloatLerp((f) => { if (version == fadeVersion) darkenImage.alpha = f; }, 0, 1, showTime, EaseType.EaseOut, CalculateType.Cubic);
        }

        /// <summary>
        /// Lerps from the current alpha, so a fade-in that was cut short reverses from where it
        /// stopped. Deactivation happens only if no show or hide began in the meantime; for
        /// example, a window pushed mid-fade keeps the manager active.
        /// </summary>
        protected virtual async void do_HideWindowManager()
        {
            var version = ++fadeVersion;
            if (darkenImage == null)
            {
                return;
            }

            await Awaitables.Do_FloatLerp((f) => { if (version == fadeVersion) darkenImage.alpha = f; }, darkenImage.alpha, 0, hideTime, EaseType.EaseIn, CalculateType.Cubic);
            if (version == fadeVersion)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
