// Stand-in for the Unity engine (UnityEngine): Resources (files under <output>/Resources), TextAsset, the art
// types (blank named placeholders: the art is missing in this build) and Unity's serialisation rules applied to
// JSON (Newtonsoft) for ScriptableObjects; asset references in that JSON are names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Placeholder sprites keep zero bounds, and placeholder clips keep a length of 0. Unity's
        /// real assets take these from their image or sound data.
        /// </summary>
        public Bounds bounds { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Material : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AnimationClip : Object { }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path.Trim('/'));
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)Load(AssetPath(f), typeof(T)))
                .Where(a => a != null)
                .ToArray();
        }

        /// <summary>
        /// This completes at once and clears no cache. Unity unloads assets that nothing
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();

        internal static void ClearCache()
        {
            loaded.Clear();
            prefabs.Clear();
            art.Clear();
        }

        // Resources-relative path, '/'-separated, without extension.
        static string AssetPath(string file)
        {
            var rel = file.Substring(Root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
            var ext = Path.GetExtension(rel);
            return ext.Length > 0 ? rel.Substring(0, rel.Length - ext.Length) : rel;
        }

        static string FindFile(string path)
        {
            if (!Directory.Exists(Root)) return null;
            path = path.Trim('/');
            var dir = Path.Combine(Root, Path.GetDirectoryName(path.Replace('/', Path.DirectorySeparatorChar)) ?? "");
            if (!Directory.Exists(dir)) return null;
            return Directory.EnumerateFiles(dir)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => AssetPath(f) == path);
        }

        static Object Load(string path, Type type)
        {
            var key = type.FullName + "|" + path;
            if (loaded.TryGetValue(key, out var cached) && cached) return cached;
            string name = path.Trim('/').Split('/').Last();
            Object asset;
            if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var file = FindFile(path);
                if (file == null) return null;
                var text = File.ReadAllText(file);
                asset = type == typeof(TextAsset) ? new TextAsset(text) { name = name } : Serialized.LoadScriptableObject(type, text, name);
                if (asset == null) return null;
            }
            else asset = Placeholder(type, name);
            loaded[key] = asset;
            return asset;
        }

        // A referenced asset by name: a GameObject is an inactive placeholder prefab (one per name), a component is
        // that prefab carrying it, anything else a blank object with that name.
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject)) return Prefab(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = Prefab(name);
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            var key = type.FullName + "|" + name;
            if (art.TryGetValue(key, out var o) && o) return o;
            if (type.IsAbstract) return null;
            o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            art[key] = o;
            return o;
        }

        static GameObject Prefab(string name)
        {
            if (prefabs.TryGetValue(name, out var go) && go) return go;
            go = new GameObject(name);
            go.SetActive(false);
            prefabs[name] = go;
            return go;
        }
    }

    // Unity's serialisation rules: public fields (no properties), [Serializable] classes, lists and arrays; what is
    // missing keeps the field initialisers; null serializable fields are filled as Unity's serializer does.
    internal static class Serialized
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        internal static ScriptableObject LoadScriptableObject(Type type, string json, string name)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            try { JsonConvert.PopulateObject(json, so, settings); }
            catch (JsonException e)
            {
                Debug.LogError("Resources: can't read " + name + " as " + type.Name + ": " + e.Message);
                return null;
            }
            FillDefaults(so);
            so.name = name;
            so.Wake();
            return so;
        }

        /// <summary>
        /// Only public fields count here. Unity also serializes non-public fields marked
        /// [SerializeField], and this stub skips those.
        /// </summary>
        internal static IEnumerable<FieldInfo> Fields(Type type) => type.GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType));

        internal static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static void FillDefaults(object obj, int depth = 0)
        {
            if (obj == null || depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if ((IsList(ft) || IsSerializableClass(ft)) && ft.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(ft);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsSerializableClass(ft)) FillDefaults(v, depth + 1);
                else if (v is IList list && (IsList(ft) || ft.IsArray))
                    foreach (var item in list)
                        if (item != null && IsSerializableClass(item.GetType())) FillDefaults(item, depth + 1);
            }
        }

        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Fields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                var c = base.CreateContract(objectType);
                if (typeof(Object).IsAssignableFrom(objectType)) c.Converter = NameReference.Instance;
                // Unity builds a serialized class without calling a constructor
                else if (c is JsonObjectContract o && !objectType.IsAbstract && objectType.GetConstructor(Type.EmptyTypes) == null)
                {
                    o.OverrideCreator = null;
                    o.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
                    o.DefaultCreatorNonPublic = false;
                }
                return c;
            }
        }

        // A UnityEngine.Object field is written as the referenced asset's name.
        sealed class NameReference : JsonConverter
        {
            internal static readonly NameReference Instance = new NameReference();

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String && !string.IsNullOrEmpty((string)reader.Value))
                    return Resources.Placeholder(objectType, (string)reader.Value);
                reader.Skip();
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value is Object o && o) writer.WriteValue(o.name); else writer.WriteNull();
            }
        }
    }
}
