// Stand-in for the engine's GameObject: a named holder of components with a transform, an active state that
// follows the hierarchy, and the scene it belongs to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal Scene sceneValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            attach(rect ? new RectTransform() : new Transform());
            all.Add(this);
            sceneValue = SceneManager.GetActiveScene();
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public Scene scene { get => transform.parent != null ? transform.root.gameObject.scene : sceneValue; internal set => sceneValue = value; }
        /// <summary>
        /// Any string is stored as the tag here; Unity throws when a tag is set that is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here; Unity takes only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // A destroyed object returns here without an error; in Unity, SetActive on a destroyed
            // GameObject throws a MissingReferenceException.
            if (active == value || isDestroyed) return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy) EngineLoop.on_hierarchy_active_changed(this, !wasActive);
        }

        internal void attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
        }

        /// <summary> Replaces the plain Transform with a RectTransform, as the engine does when a UI component is added. </summary>
        internal void ensure_rect_transform()
        {
            if (components[0] is RectTransform) return;
            Transform old = transform;
            RectTransform rect = new RectTransform();
            rect.gameObjectValue = this;
            old.copy_to(rect);
            components[0] = rect;
            old.isDestroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) ensure_rect_transform();
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
            if (EngineLoop.is_ui_type(type)) ensure_rect_transform();
            Component c = (Component)Activator.CreateInstance(type, true);
            attach(c);
            SerializedFields.Do_Fill(c);
            EngineLoop.on_component_added(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c != null);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && c != null);
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && o == null); }
        public T[] GetComponents<T>() => components.Where(c => c is T && c != null).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) collect(child.gameObject, includeInactive, found);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        /// <summary>
        /// The whole name is compared here; Unity's GameObject.Find reads a name containing '/' as
        /// a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g != null && g.activeInHierarchy && g.name == name);

        internal override void on_destroy()
        {
            base.on_destroy();
            all.Remove(this);
        }
    }
}
