// Stand-in for the engine's UnityEngine.Object: a destroyed object compares equal to null, Destroy runs at the
// end of the frame, Instantiate deep-copies an object tree, and the Find/DontDestroyOnLoad statics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextInstanceID = 1;
        readonly int instanceID = nextInstanceID++;
        string objectName = "";
        internal bool isDestroyed;

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceID;

        static bool is_null(Object o) => ReferenceEquals(o, null) || o.isDestroyed;
        public static bool operator ==(Object a, Object b) => is_null(a) ? is_null(b) : !is_null(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !is_null(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && is_null(this);
        public override int GetHashCode() => instanceID;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj, float t = 0f) => EngineLoop.Do_QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => EngineLoop.Do_DestroyNow(obj);
        internal virtual void on_destroy() { isDestroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // Unity applies DontDestroyOnLoad only to a root GameObject or a component on one, and
            // logs a warning otherwise; here the root of any object's hierarchy is moved instead.
            if (go != null) go.transform.root.gameObject.scene = SceneManagement.SceneManager.dontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)instantiate(original, parent, false, position, rotation);
        public static Object Instantiate(Object original) => instantiate(original, null, false, null, null);

        static Object instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return SerializedFields.Clone(so);
            GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
            // Any other kind of Object comes back as a new instance of its type with no fields
            // copied, whereas Unity returns a clone of the original.
            if (source == null) return (Object)Activator.CreateInstance(original.GetType());
            GameObject copy = SerializedFields.CloneTree(source, parent, worldPositionStays, position, rotation);
            if (original is GameObject) return copy;
            int index = source.components.IndexOf((Component)original);
            return copy.components[index];
        }

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object
            => FindObjectsByType<T>(findObjectsInactive, FindObjectsSortMode.InstanceID).FirstOrDefault();
        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object
            => FindFirstObjectByType<T>(findObjectsInactive);
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
            => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        /// <summary>
        /// sortMode is ignored here, so results come in GameObject.all order, while Unity sorts
        /// them by instance ID when InstanceID is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.all.ToList())
            {
                if (go == null || (findObjectsInactive == FindObjectsInactive.Exclude && !go.activeInHierarchy)) continue;
                if (go is T t) found.Add(t);
                foreach (Component c in go.components) if (c is T tc && c != null) found.Add(tc);
            }
            return found.ToArray();
        }
    }
}
