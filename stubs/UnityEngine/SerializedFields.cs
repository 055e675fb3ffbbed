// Stand-in for what the engine's scene and prefab files and its serializer do to a component's serialized fields
// (public fields and [SerializeField] ones, not [NonSerialized] nor [HideInInspector]):
// - Do_Fill, when a component is created, since there are no scene files: a null list or array becomes empty, a null
//   string "", a null [Serializable] class a new instance; a null field of a Component type gets a child object named
//   after the field with that component (or the nearest ancestor's component of that type), a GameObject field an
//   empty child (a field whose name says "prefab" gets the object as a prefab instead: outside the scene, under an
//   inactive holder, so that it never runs nor is found; Instantiate makes the live copies), a ScriptableObject type
//   its JSON asset (Assets/<Type>.json in a part's folder) or a blank instance, any other engine asset type (Sprite,
//   Texture2D, AudioClip, Material...) a blank placeholder. A child made for a field, or a prefab, of a type that
//   takes pointer events also gets an Image, the raycast target such a UI object has.
//   Before that, the values a scene or prefab would give are read from the component data file
//   Assets/Components/<Namespace.Type>.json of a part (see do_ApplyData; a field given as null stays empty), and a
//   builder that the program registers for the type adds what that data can't say (Do_RegisterBuilder).
// - CloneTree, for Instantiate: a deep copy of the object tree, serialized values copied and references inside the
//   copied tree pointing into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class SerializedFields
    {
        const int MaxFillDepth = 6;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] get_fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        fields.Add(f);
            return fieldCache[type] = fields.ToArray();
        }

        static bool is_serializable_class(Type t) => t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
            && t != typeof(string) && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static int fill_depth(Transform t) { int d = 0; for (; t != null; t = t.parent) d++; return d; }

        static readonly Dictionary<Type, Action<Component>> builders = new Dictionary<Type, Action<Component>>();

        /// <summary> Registers a builder of what an object of the component's type holds that its data can't say (a part that no field names); it runs after the data. </summary>
        public static void Do_RegisterBuilder(Type type, Action<Component> builder) => builders[type] = builder;

        /// <summary> Fills the component's null serialized fields as a scene would. </summary>
        public static void Do_Fill(Component component)
        {
            JObject data = get_data(component.GetType());
            if (data != null) do_ApplyData(component, data);
            if (builders.TryGetValue(component.GetType(), out Action<Component> build)) build(component);
            foreach (FieldInfo f in get_fields(component.GetType()))
            {
                if (f.GetValue(component) is object v && !(v is Object o && o == null)) continue;
                // A reference that the data gives as null stays empty, as a scene's may.
                if (data?[f.Name]?.Type == JTokenType.Null) continue;
                if (f.IsDefined(typeof(HideInInspector), false)) continue;
                object value = blank_value(f.FieldType, 0) ?? reference_value(component, f);
                if (value != null) f.SetValue(component, value);
            }
            // A part that the data puts "last" lies over what the fill made beside it, as a blocker does.
            foreach (FieldInfo f in get_fields(component.GetType()).Where(x => (bool?)(data?[x.Name] as JObject)?["last"] == true))
                (f.GetValue(component) is GameObject go ? go.transform : ((Component)f.GetValue(component)).transform).SetAsLastSibling();
        }

        static object reference_value(Component owner, FieldInfo f)
        {
            Type t = f.FieldType;
            if (t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
            {
                if (fill_depth(owner.transform) > MaxFillDepth) return null;
                bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                if (t != typeof(GameObject) && !prefab)
                    for (Transform a = owner.transform.parent; a != null; a = a.parent)
                        if (a.gameObject.GetComponent(t) is Component c && !(c is Transform)) return c;
                GameObject child = prefab ? new_prefab_object(f.Name) : new GameObject(f.Name);
                if (!prefab) child.transform.SetParent(owner.transform, false);
                if (t == typeof(GameObject)) return child;
                return add_part(child, t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract) return Do_LoadAsset(t, t.Name) ?? ScriptableObject.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
            return null;
        }

        static GameObject prefabHolder;
        static readonly Dictionary<string, Object> prefabCache = new Dictionary<string, Object>();
        static readonly Dictionary<Type, JObject> dataCache = new Dictionary<Type, JObject>();
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver() });

        /// <summary> The component data of the type: Components/<Namespace.Type>.json of its class and base classes, the class's own values first. </summary>
        static JObject get_data(Type type)
        {
            if (dataCache.TryGetValue(type, out JObject data)) return data;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (Do_FindAssetFile(Path.Combine("Components", t.FullName + ".json")) is string file)
                {
                    JObject more = JObject.Parse(File.ReadAllText(file));
                    if (data == null) data = more; else data.Merge(more, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                }
            return dataCache[type] = data;
        }

        /// <summary>
        /// Sets serialized fields from data as a scene or prefab file would: a plain value is read as the field's type;
        /// for a Component or GameObject field "." means the object's own one, and an object gives the field its filled
        /// child with these values in turn; an array or list of a Component type takes prefab entries
        /// { "type": component class, "fields": { ... }, "rectTransform": true for a UI prefab }, each built once as a
        /// prefab: an object with that component and those values, kept under an inactive holder so that it never runs.
        /// A reference into the object's own tree, where a prefab or scene links its parts, is a path (a field's value
        /// or an array entry): "a/b" is the child b of the child a (made where missing), ".." the parent, "." the
        /// object itself; as an object { "path": ..., "type", "fields", "localPosition", "localEulerAngles", "tag",
        /// "active", "stretched", "last" } it also sets the component's class and values (for a GameObject field, or one
        /// of a class that component is not, the object gets that component and the field the object or its part of the
        /// field's class, added where missing, as a button's graphic is its label's text), and the object's place, turn,
        /// tag, whether it starts active, whether its rect is stretched over its parent's (anchors at its corners; a
        /// RectTransform where it had none) and whether it comes after its siblings once the fill has made them (a
        /// top-level field's, as a blocker over them lies). A
        /// UnityEvent field takes the listeners that a scene gives it: [{ "target": { "path": ..., "type": component
        /// class }, "method": name of its public method }]. A part that takes pointer events gets an Image too, as a
        /// filled child does.
        /// </summary>
        static void do_ApplyData(Component component, JObject data)
        {
            foreach (var pair in data)
            {
                FieldInfo f = get_fields(component.GetType()).FirstOrDefault(x => x.Name == pair.Key)
                    ?? throw new ArgumentException($"{component.GetType().Name} has no serialized field {pair.Key}");
                Type t = f.FieldType;
                Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                if (element != null && (typeof(Component).IsAssignableFrom(element) || element == typeof(GameObject)))
                {
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JToken entry in pair.Value) list.Add(is_path(entry) ? get_at_path(component, entry, element) : get_prefab((JObject)entry));
                    if (t.IsArray) { Array arr = Array.CreateInstance(element, list.Count); list.CopyTo(arr, 0); f.SetValue(component, arr); }
                    else f.SetValue(component, list);
                }
                else if ((typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) && is_path(pair.Value))
                    f.SetValue(component, get_at_path(component, pair.Value, t));
                else if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && pair.Value is JArray calls)
                {
                    Events.UnityEventBase e = (Events.UnityEventBase)(f.GetValue(component) ?? Activator.CreateInstance(t));
                    foreach (JObject call in calls)
                        e.persistentCalls.Add(new Events.PersistentCall { target = get_at_path(component, call["target"], typeof(Component)), methodName = (string)call["method"] });
                    f.SetValue(component, e);
                }
                else if (typeof(Component).IsAssignableFrom(t) && pair.Value is JObject inner)
                {
                    if (!(f.GetValue(component) is Component c) || c == null) f.SetValue(component, c = (Component)reference_value(component, f));
                    do_ApplyData(c, inner);
                }
                else f.SetValue(component, pair.Value.ToObject(t, serializer));
            }
        }

        /// <summary> Adds the component; a part that takes pointer events first gets an Image, the raycast target such a UI object has, where it has no graphic. </summary>
        static Component add_part(GameObject go, Type type)
        {
            if (typeof(EventSystems.IEventSystemHandler).IsAssignableFrom(type) && !typeof(UI.Graphic).IsAssignableFrom(type) && go.GetComponent<UI.Graphic>() == null)
                go.AddComponent<UI.Image>();
            return go.AddComponent(type);
        }

        static bool is_path(JToken value) => value.Type == JTokenType.String || (value is JObject o && o["path"] != null);

        /// <summary> The object or component of the type at a path from the component's object (see do_ApplyData). </summary>
        static Object get_at_path(Component owner, JToken spec, Type type)
        {
            Transform at = owner.transform;
            foreach (string name in ((string)(spec.Type == JTokenType.String ? spec : spec["path"])).Split('/'))
            {
                if (name == "." || name == "") continue;
                if (name == "..") { at = at.parent; continue; }
                Transform child = at.Find(name);
                if (child == null) { child = new GameObject(name).transform; child.SetParent(at, false); }
                at = child;
            }
            JObject o = spec as JObject;
            if (o?["localPosition"] is JToken position) at.localPosition = position.ToObject<Vector3>(serializer);
            if (o?["localEulerAngles"] is JToken angles) at.localEulerAngles = angles.ToObject<Vector3>(serializer);
            if (o?["tag"] is JToken tag) at.gameObject.tag = (string)tag;
            if (o?["active"] is JToken active) at.gameObject.SetActive((bool)active);
            Type fieldType = type;
            if (o?["type"] is JToken typeName) type = find_type((string)typeName);
            if (type == typeof(GameObject)) return at.gameObject;
            Component c = at.gameObject.GetComponent(type) ?? add_part(at.gameObject, type);
            if (o?["fields"] is JObject fields) do_ApplyData(c, fields);
            if ((bool?)o?["stretched"] == true && at.gameObject.AddComponent(typeof(RectTransform)) is RectTransform rect) { rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; }
            return fieldType == typeof(GameObject) ? at.gameObject : fieldType.IsInstanceOfType(c) ? c : at.gameObject.GetComponent(fieldType) ?? add_part(at.gameObject, fieldType);
        }

        static Type find_type(string typeName) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(x => x != null)
            ?? throw new ArgumentException($"Component data: no type {typeName}");

        static Object get_prefab(JObject entry)
        {
            string cacheKey = entry.ToString(Formatting.None);
            if (prefabCache.TryGetValue(cacheKey, out Object prefab) && prefab != null) return prefab;
            Type type = find_type((string)entry["type"]);
            GameObject go = new_prefab_object(type.Name);
            if ((bool?)entry["rectTransform"] == true) go.ensure_rect_transform();
            Component c = go.AddComponent(type);
            // A prefab that takes pointer events gets its Image once its parts are made (else they'd take it for theirs).
            if (c is EventSystems.IEventSystemHandler && go.GetComponent<UI.Graphic>() == null) go.AddComponent<UI.Image>();
            if (entry["fields"] is JObject fields) do_ApplyData(c, fields);
            return prefabCache[cacheKey] = c;
        }

        /// <summary> A prefab's object: kept under an inactive holder outside the scenes, so that it never runs nor is found. </summary>
        static GameObject new_prefab_object(string name)
        {
            if (prefabHolder == null)
            {
                prefabHolder = new GameObject("Prefabs");
                prefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(prefabHolder);
            }
            GameObject go = new GameObject(name);
            go.transform.SetParent(prefabHolder.transform, false);
            return go;
        }

        /// <summary> The value the serializer gives a missing string, list, array or plain serializable class. </summary>
        static object blank_value(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (!is_serializable_class(t) || depth > 6 || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            object instance = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in get_fields(t))
                if (f.GetValue(instance) == null && blank_value(f.FieldType, depth + 1) is object v) f.SetValue(instance, v);
            return instance;
        }

        static readonly Dictionary<string, (ScriptableObject asset, string loaded)> assetCache = new Dictionary<string, (ScriptableObject, string)>();

        /// <summary>
        /// The ScriptableObject of the type from the JSON asset of that name in a part's Assets folder, or null: one object
        /// per asset, as the engine holds it. As in the editor, where an asset changed while playing stays changed, the
        /// assets changed by then are written on quitting to Assets/ in the data folder, and read from there first.
        /// </summary>
        public static ScriptableObject Do_LoadAsset(Type type, string key)
        {
            if (assetCache.TryGetValue(type.FullName + ":" + key, out var cached) && cached.asset != null) return cached.asset;
            string file = File.Exists(saved_asset_file(key)) ? saved_asset_file(key) : Do_FindAssetFile(key + ".json");
            if (file == null) return null;
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(File.ReadAllText(file), asset, new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver() });
            asset.name = key;
            if (assetCache.Count == 0) Application.quitting += do_SaveChangedAssets;
            assetCache[type.FullName + ":" + key] = (asset, JsonConvert.SerializeObject(asset, assetSettings));
            return asset;
        }

        static readonly JsonSerializerSettings assetSettings = new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver(), Formatting = Formatting.Indented };
        static string saved_asset_file(string key) => Path.Combine(Application.persistentDataPath, "Assets", key + ".json");

        static void do_SaveChangedAssets()
        {
            foreach (var (asset, loaded) in assetCache.Values)
            {
                string json = asset != null ? JsonConvert.SerializeObject(asset, assetSettings) : loaded;
                if (json == loaded) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(saved_asset_file(asset.name)));
                File.WriteAllText(saved_asset_file(asset.name), json);
            }
        }

        /// <summary> Finds a file by its path relative to a part's Assets folder. </summary>
        public static string Do_FindAssetFile(string relativePath)
        {
            foreach (string assets in Directory.GetDirectories(Application.projectRoot, "Assets"))
                if (File.Exists(Path.Combine(assets, relativePath))) return Path.Combine(assets, relativePath);
            foreach (string part in Directory.GetDirectories(Application.projectRoot))
            {
                string path = Path.Combine(part, "Assets", relativePath);
                if (File.Exists(path)) return path;
            }
            return null;
        }

        /// <summary> Reads and writes the serialized fields, as the engine's serializer does. </summary>
        public class SerializedFieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => get_fields(objectType).Cast<MemberInfo>().ToList();
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        internal static ScriptableObject Clone(ScriptableObject original)
        {
            ScriptableObject copy = ScriptableObject.CreateInstance(original.GetType());
            copy_fields(original, copy, new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal static GameObject CloneTree(GameObject source, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = clone_objects(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) copy_fields(c, pair.Value, map, 0);
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map.ToList())
                if (pair.Value is Behaviour b) EngineLoop.on_component_added(b);
            return copy;
        }

        static GameObject clone_objects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            if (source.transform is RectTransform sr)
            {
                copy.ensure_rect_transform();
                RectTransform cr = (RectTransform)copy.transform;
                cr.anchorMin = sr.anchorMin; cr.anchorMax = sr.anchorMax; cr.pivot = sr.pivot; cr.sizeDelta = sr.sizeDelta;
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            copy.tag = source.tag; copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c == null) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)cc).set_enabled_silent(b.enabled);
                copy.attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
                clone_objects(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void copy_fields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in get_fields(from.GetType()))
                f.SetValue(to, copy_value(f.GetValue(from), map, depth));
        }

        static object copy_value(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(copy_value(a.GetValue(i), map, depth), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) l.Add(copy_value(item, map, depth));
                    return l;
            }
            Type t = value.GetType();
            if (t.IsValueType || depth > 10 || !is_serializable_class(t)) return value;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            copy_fields(value, copy, map, depth + 1);
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }
}
