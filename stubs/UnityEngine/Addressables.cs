// Stand-in for the engine's Addressables package (UnityEngine.AddressableAssets and the handle types of
// UnityEngine.ResourceManagement.AsyncOperations), only as the code calls it: LoadAssetAsync<T>(key).
// There are no asset bundles nor prefab files here, so:
// - a program or test registers a prefab builder per key with Addressables.Do_RegisterPrefab(key, builder);
// - a key without a registration that names a Component type (full name such as "MHUtils.Window", or short name)
//   is served by a GameObject named after the key with that component (and a RectTransform, as UI prefabs have);
// - anything else fails: Status Failed, Result null, an error logged.
// A prefab is built once per key and kept under an inactive holder object, so it neither updates nor shows, as a
// prefab asset does not; Instantiate copies it active. A load completes on the next frame of the engine loop, as an
// asynchronous load does; WaitForCompletion completes it at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static GameObject holder;

        /// <summary> Registers the builder of the prefab served for the key (replacing an earlier one). </summary>
        public static void Do_RegisterPrefab(string key, Func<GameObject> builder)
        {
            builders[key] = builder;
            prefabs.Remove(key);
        }

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            AsyncOperationHandle<T> handle = new AsyncOperationHandle<T>(new LoadOperation<T>(() => get_asset<T>(key?.ToString())));
            EngineLoop.Do_OnNextFrame(handle.operation.Do_Complete);
            return handle;
        }

        static T get_asset<T>(string key)
        {
            GameObject prefab = get_prefab(key);
            if (prefab == null) return default;
            if (prefab is T asset) return asset;
            if (typeof(Component).IsAssignableFrom(typeof(T)) && prefab.GetComponent(typeof(T)) is T component) return component;
            Debug.LogError($"[Addressables] The asset of key {key} is not a {typeof(T).Name}");
            return default;
        }

        static GameObject get_prefab(string key)
        {
            if (key == null) return null;
            if (prefabs.TryGetValue(key, out GameObject found) && found != null) return found;
            if (holder == null)
            {
                holder = new GameObject("[Addressables prefabs]");
                holder.SetActive(false);
                Object.DontDestroyOnLoad(holder);
            }
            GameObject prefab = null;
            if (builders.TryGetValue(key, out Func<GameObject> builder))
            {
                prefab = builder();
                prefab?.transform.SetParent(holder.transform, false);
            }
            else if (find_component_type(key) is Type type)
            {
                prefab = new GameObject(key, typeof(RectTransform));
                prefab.transform.SetParent(holder.transform, false);
                prefab.AddComponent(type);
            }
            if (prefab == null)
            {
                Debug.LogError($"[Addressables] No asset is registered for key {key}");
                return null;
            }
            return prefabs[key] = prefab;
        }

        static Type find_component_type(string name)
        {
            IEnumerable<Type> types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            });
            return types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition
                && (t.FullName == name || t.Name == name));
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary> The load behind a handle: runs once, on the next frame or when waited for. </summary>
    internal sealed class LoadOperation<T>
    {
        readonly Func<T> load;
        internal readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();
        internal AsyncOperationStatus status;
        internal T result;
        internal event Action<AsyncOperationHandle<T>> completed;

        internal LoadOperation(Func<T> load) { this.load = load; }

        internal void Do_Complete()
        {
            if (status != AsyncOperationStatus.None) return;
            result = load();
            status = result == null ? AsyncOperationStatus.Failed : AsyncOperationStatus.Succeeded;
            source.TrySetResult(result);
            completed?.Invoke(new AsyncOperationHandle<T>(this));
        }
    }

    public readonly struct AsyncOperationHandle<T>
    {
        internal readonly LoadOperation<T> operation;
        internal AsyncOperationHandle(LoadOperation<T> operation) { this.operation = operation; }

        public bool IsDone => operation.status != AsyncOperationStatus.None;
        public AsyncOperationStatus Status => operation.status;
        public T Result => operation.result;
        public float PercentComplete => IsDone ? 1f : 0f;
        public Task<T> Task => operation.source.Task;

        public event Action<AsyncOperationHandle<T>> Completed
        {
            add { if (IsDone) value(this); else operation.completed += value; }
            remove => operation.completed -= value;
        }

        public T WaitForCompletion()
        {
            operation.Do_Complete();
            return operation.result;
        }
    }
}
