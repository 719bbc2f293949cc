// Stand-in for the Unity engine: JsonUtility over public and [SerializeField] fields (on
// System.Text.Json; malformed text throws ArgumentException, as Unity does), and Resources.Load,
// which reads a prefab from Resources/<path>.json in the program's folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

        // The fields Unity serializes: public or [SerializeField], of a serializable type. The
        // engine's own parts keep all their state.
        internal static List<FieldInfo> Fields(Type type)
        {
            if (cache.TryGetValue(type, out List<FieldInfo> fields)) return fields;
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                        fields.Add(f);
                }
            }
            cache[type] = fields;
            return fields;
        }

        // As Unity's serializer leaves them: a script's serialized strings, arrays and lists are
        // empty, not null.
        internal static void InitDefaults(object target)
        {
            if (target.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
            return t.IsSerializable || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }

        internal static object Read(JsonElement e, Type t, object existing, Func<JsonElement, Type, object> reference)
        {
            if (typeof(Object).IsAssignableFrom(t) || t == typeof(LayerMask))
                return reference != null ? reference(e, t) : existing;
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? existing : null;
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var values = e.EnumerateArray().Select(x => Read(x, item, null, reference)).ToList();
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(item, values.Count);
                    for (int i = 0; i < values.Count; i++) array.SetValue(values[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object v in values) list.Add(v);
                return list;
            }
            object target = existing ?? Activator.CreateInstance(t, true);
            Apply(e, target, reference);
            return target;
        }

        internal static void Apply(JsonElement e, object target, Func<JsonElement, Type, object> reference)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("The JSON text is not an object");
            foreach (FieldInfo f in Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(target, Read(value, f.FieldType, f.GetValue(target), reference));
        }

        internal static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case bool b: w.WriteBooleanValue(b); return;
                case string s: w.WriteStringValue(s); return;
                case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case IConvertible c when value.GetType().IsPrimitive: w.WriteNumberValue(c.ToInt64(null)); return;
                case IList list:
                    w.WriteStartArray();
                    foreach (object item in list) Write(w, item);
                    w.WriteEndArray();
                    return;
            }
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(value.GetType()))
            {
                // Object-reference fields are left out of the output, and a read with no reference
                // resolver keeps the field's existing value; Unity's JsonUtility writes such
                // fields as an instanceID entry and FromJsonOverwrite reads them back.
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(value));
            }
            w.WriteEndObject();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream)) Serialization.Write(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Types derived from UnityEngine.Object, such as MonoBehaviour or ScriptableObject, are
        /// created here with Activator and filled. Unity's FromJson throws an ArgumentException for
        /// them and leaves them to FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            object target = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("Malformed JSON: " + e.Message);
            }
            using (doc) Serialization.Apply(doc.RootElement, objectToOverwrite, null);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        // A prefab: an object outside the scene that Instantiate copies. Null when there is none.
        public static Object Load(string path, Type systemTypeInstance)
        {
            // systemTypeInstance is ignored, and the result is always the root GameObject built
            // from the file. Unity's Resources.Load returns only an asset of the requested type.
            if (prefabs.TryGetValue(path, out GameObject cached)) return cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                var parts = new List<(JsonElement, Component)>();
                var all = new List<GameObject>();
                GameObject root = Build(doc.RootElement, null, parts, all);
                foreach ((JsonElement e, Component c) in parts)
                    Serialization.Apply(e, c, (value, type) => Reference(value, type, all));
                prefabs[path] = root;
                return root;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<(JsonElement, Component)> parts, List<GameObject> all)
        {
            var go = new GameObject(e.GetProperty("name").GetString(), false);
            all.Add(go);
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = LayerMask.NameToLayer(layer.GetString());
            if (e.TryGetProperty("active", out JsonElement active)) go.active = active.GetBoolean();
            if (e.TryGetProperty("position", out JsonElement position))
                go.transform.localPosition = (Vector3)Serialization.Read(position, typeof(Vector3), Vector3.zero, null);
            if (parent != null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            if (e.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = FindType(c.GetProperty("component").GetString());
                    parts.Add((c, go.AddComponent(type)));
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, go.transform, parts, all);
            return go;
        }

        // A part of the same prefab by name, a blank sprite {x, y}, a blank clip of a length in
        // seconds, or a layer mask from layer names.
        static object Reference(JsonElement value, Type type, List<GameObject> all)
        {
            if (type == typeof(LayerMask))
                return (LayerMask)value.EnumerateArray().Aggregate(0, (mask, n) => mask | 1 << LayerMask.NameToLayer(n.GetString()));
            if (type == typeof(Sprite))
                return new Sprite(value.GetProperty("x").GetSingle(), value.GetProperty("y").GetSingle());
            if (type == typeof(AudioClip))
                return AudioClip.Create("clip", (int)(value.GetDouble() * 44100), 1, 44100, false);
            GameObject part = all.First(o => o.name == value.GetString());
            return type == typeof(GameObject) ? part : (object)part.GetComponent(type);
        }

        static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
        }
    }
}
