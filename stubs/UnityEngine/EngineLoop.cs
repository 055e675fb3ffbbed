// Stand-in for the engine's player loop, headless and deterministic: each frame advances Time by a fixed step,
// runs posted continuations, Start, Update, coroutines (in the order they were started) and awaitables, LateUpdate,
// then the queued destroys and scene loads. Messages (Awake, Start, Update...) are found by name on the component's class, as the engine does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary> Seconds of game time per frame; a power of two so that sums stay exact. </summary>
        public const float FrameStep = 1f / 64f;

        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        /// <summary> The behaviours whose class has an Update or LateUpdate: the only ones a frame visits after Start, as in the engine. </summary>
        static readonly List<Behaviour> updaters = new List<Behaviour>();
        /// <summary> The running coroutines in the order they were started, the order the engine resumes them in. </summary>
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<(float time, Action action)> timers = new List<(float, Action)>();
        static List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly LoopContext context = new LoopContext();
        internal static Action pendingSceneLoad;
        internal static bool inFrame;

        class LoopContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            /// <summary>
            /// Runs the callback at once on whatever thread calls it; the engine's context does so
            /// only on the main thread, and from any other thread it queues the callback for the
            /// loop and blocks until it has run.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary> Makes the loop's context current, so awaited tasks continue on the loop. </summary>
        internal static void ensure_context()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary> Runs one frame. </summary>
        public static void Do_Frame()
        {
            ensure_context();
            inFrame = true;
            Time.advance(FrameStep);
            while (context.posted.TryDequeue(out var p)) safe(() => p.Item1(p.Item2));
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                object r = call(b, "Start");
                if (r is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            foreach (Behaviour b in updaters.ToArray()) if (b.started && b.isActiveAndEnabled) call(b, "Update");
            running.RemoveAll(c => c.isDone);
            foreach (Coroutine c in running.ToArray()) if (!c.isDone && c.owner.isActiveAndEnabled && c.Get_IsReady()) c.Do_Step();
            List<Action> due = nextFrame; nextFrame = new List<Action>();
            foreach (var t in timers.Where(t => t.time <= Time.time).ToList()) { timers.Remove(t); due.Add(t.action); }
            foreach (Action a in due) safe(a);
            foreach (Behaviour b in updaters.ToArray()) if (b.started && b.isActiveAndEnabled) call(b, "LateUpdate");
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList()) { destroyQueue.Remove(d); Do_DestroyNow(d.obj); }
            inFrame = false;
            Action load = pendingSceneLoad; pendingSceneLoad = null;
            load?.Invoke();
        }

        public static void Do_Frames(int count) { for (int i = 0; i < count; i++) Do_Frame(); }
        public static void Do_RunSeconds(float seconds) => Do_Frames(Mathf.CeilToInt(seconds / FrameStep));
        /// <summary> Runs frames until the condition holds or the frame limit is reached; returns the condition. </summary>
        public static bool Do_RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Do_Frame();
            return condition();
        }

        /// <summary> Destroys every object and clears the queues: a fresh engine, for tests. </summary>
        public static void Do_Reset()
        {
            foreach (GameObject go in GameObject.all.ToList()) if (go != null && go.transform.parent == null) Do_DestroyNow(go);
            destroyQueue.Clear(); timers.Clear(); nextFrame.Clear(); running.Clear(); pendingSceneLoad = null;
            while (context.posted.TryDequeue(out _)) { }
            Input.Do_Reset();
            SceneManagement.SceneManager.on_reset();
        }

        internal static void Do_OnNextFrame(Action action) => nextFrame.Add(action);
        internal static void Do_AtTime(float time, Action action) => timers.Add((time, action));
        internal static void Do_QueueDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (inFrame || delay > 0f) destroyQueue.Add((obj, Time.time + delay));
            else Do_DestroyNow(obj);
        }

        internal static void Do_DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform t) obj = t.gameObject;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) Do_DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) destroy_component(c);
                go.transform.parent?.children.Remove(go.transform);
                go.on_destroy();
            }
            else if (obj is Component c)
            {
                destroy_component(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.on_destroy();
        }

        static void destroy_component(Component c)
        {
            if (c.isDestroyed) return;
            if (c is Behaviour b)
            {
                if (b.enabledCalled) { b.enabledCalled = false; call(b, "OnDisable"); }
                if (b.awoken) call(b, "OnDestroy");
                behaviours.Remove(b);
                updaters.Remove(b);
            }
            c.on_destroy();
        }

        internal static bool is_ui_type(Type type) => typeof(EventSystems.UIBehaviour).IsAssignableFrom(type);

        internal static void on_component_added(Component c)
        {
            ensure_context();
            if (c is Behaviour b && c.gameObject.activeInHierarchy) activate(b);
        }

        static void activate(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                if (find_message(b.GetType(), "Update") != null || find_message(b.GetType(), "LateUpdate") != null) updaters.Add(b);
                call(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && b.isActiveAndEnabled) { b.enabledCalled = true; call(b, "OnEnable"); }
        }

        static void deactivate(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            call(b, "OnDisable");
            // Disabling a behaviour stops its coroutines here, and the frame also skips coroutines
            // whose owner isn't active and enabled. The engine keeps a disabled behaviour's
            // coroutines running and stops them only when the game object is deactivated or the
            // behaviour is destroyed.
            if (b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void on_enabled_changed(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) activate(b); else deactivate(b);
        }

        internal static void on_hierarchy_active_changed(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !c.isDestroyed) { if (nowActive) activate(b); else deactivate(b); }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) on_hierarchy_active_changed(child.gameObject, nowActive);
        }

        /// <summary> Calls a message (a method without parameters, of any access) on the behaviour, logging what it throws. </summary>
        internal static object call(Behaviour b, string message)
        {
            MethodInfo m = find_message(b.GetType(), message);
            if (m == null) return null;
            object result = null;
            safe(() => result = m.Invoke(b, null));
            return result;
        }

        /// <summary> Sends a message with optional argument to every live behaviour, as the engine does for OnApplicationPause and the like. </summary>
        public static void Do_Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.isActiveAndEnabled) continue;
                MethodInfo m = find_message(b.GetType(), message);
                if (m != null && m.GetParameters().Length == args.Length) safe(() => m.Invoke(b, args));
            }
        }

        static MethodInfo find_message(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
            return messages[(type, message)] = found;
        }

        internal static void safe(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    /// <summary>
    /// The loop gives this no timing of its own: Get_IsReady treats it like a plain yield, so the
    /// coroutine resumes in the next frame's coroutine pass, not at the end of the current frame as
    /// in the engine.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 here, while the engine reports values in between as the
        /// operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// A handler added after Do_Complete has run is never called here, unlike the engine, which
        /// calls a handler added to a finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Do_Complete() { isDone = true; completed?.Invoke(this); }
    }

    /// <summary> A running coroutine: a stack of nested enumerators and what the top one waits for. </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator root;
        object waitingFor;
        float waitUntil;
        internal bool isDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Get_IsReady()
        {
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= waitUntil;
                case Coroutine c: return c.isDone;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        internal void Do_Stop() { isDone = true; stack.Clear(); }

        internal void Do_Step()
        {
            while (!isDone)
            {
                IEnumerator top = stack.Peek();
                bool moved = false;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Do_Stop(); break; }
                if (isDone) break;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { isDone = true; owner.coroutines.Remove(this); }
                    continue;
                }
                waitingFor = top.Current;
                if (waitingFor is IEnumerator nested && !(waitingFor is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (waitingFor is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                if (waitingFor is CustomYieldInstruction y && !y.keepWaiting) continue;
                break;
            }
        }
    }
}
