// Stand-in for the engine's UnityEngine.Events: UnityEvent and UnityEvent<T...> hold runtime listeners and call them
// in the order they were added; UnityAction is the listener delegate. The listeners a scene or prefab holds (a public
// method of an object there, by name) are serialized with the event and called first, with the event's arguments.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary> A listener that a scene or prefab holds: the public method of that name on the target. </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        protected void add(Delegate call) { if (call != null) listeners.Add(call); }
        protected void remove(Delegate call) { int i = listeners.LastIndexOf(call); if (i >= 0) listeners.RemoveAt(i); }
        public void RemoveAllListeners() => listeners.Clear();
        public int GetPersistentEventCount() => persistentCalls.Count;
        /// <summary> Number of runtime listeners (stand-in helper for tests). </summary>
        public int Get_ListenerCount() => listeners.Count;
        protected Delegate[] get_calls() => listeners.ToArray();

        /// <summary> Calls the persistent listeners with the event's arguments. </summary>
        protected void invoke_persistent(params object[] args)
        {
            Type[] types = GetType().IsGenericType ? GetType().GetGenericArguments() : Type.EmptyTypes;
            foreach (PersistentCall p in persistentCalls.ToArray())
                if (p.target != null) p.target.GetType().GetMethod(p.methodName, types)?.Invoke(p.target, args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => add(call);
        public void RemoveListener(UnityAction call) => remove(call);
        public void Invoke() { invoke_persistent(); foreach (Delegate d in get_calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => add(call);
        public void RemoveListener(UnityAction<T0> call) => remove(call);
        public void Invoke(T0 arg0) { invoke_persistent(arg0); foreach (Delegate d in get_calls()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => remove(call);
        public void Invoke(T0 arg0, T1 arg1) { invoke_persistent(arg0, arg1); foreach (Delegate d in get_calls()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { invoke_persistent(arg0, arg1, arg2); foreach (Delegate d in get_calls()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }
}
