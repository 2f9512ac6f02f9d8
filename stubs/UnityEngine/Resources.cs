// Part of the stand-in for the Unity engine: Resources.Load (ScriptableObjects from <name>.json, blank Sprite/AudioClip placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Loads ScriptableObjects by reading &lt;path&gt;.json under the resources folder into their
    /// fields and then calling OnEnable. Other plain asset types come back as fresh blanks named
    /// after the path, and both kinds are cached per path.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// A fixed one second, not the clip's real length as in Unity.
        /// </summary>
        public float length => 1f;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<Type, Dictionary<string, FieldInfo>> fieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        internal static void Reset() => cache.Clear();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type type)
        {
            bool asset = typeof(ScriptableObject).IsAssignableFrom(type);
            var key = (path, asset ? typeof(ScriptableObject) : type);
            if (cache.TryGetValue(key, out Object o))
                return o;
            string file = Path.Combine(Engine.ResourcesFolder, path + ".json");
            // Unity returns null when no asset exists at the path, but here types such as Sprite
            // are created whether or not a file exists, and GameObject prefabs and components
            // always give null.
            if (asset ? !File.Exists(file) : type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                return null;
            o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            cache[key] = o;
            if (asset)
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
                    Fill(o, doc.RootElement);
                Engine.Call(o, "OnEnable");
            }
            return o;
        }

        // JSON keys are field names (public or private, base types included).
        static void Fill(object target, JsonElement json)
        {
            Type type = target.GetType();
            if (!fieldCache.TryGetValue(type, out var fields))
            {
                fieldCache[type] = fields = new Dictionary<string, FieldInfo>();
                for (Type t = type; t != null && t != typeof(ScriptableObject) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!fields.ContainsKey(f.Name))
                            fields[f.Name] = f;
            }
            foreach (JsonProperty p in json.EnumerateObject())
                if (fields.TryGetValue(p.Name, out FieldInfo f))
                    f.SetValue(target, Read(p.Value, f.FieldType));
        }

        static object Read(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            string s = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(string))
                return s;
            if (t.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, s, true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool))
                return bool.Parse(s);
            if (t == typeof(float) || t == typeof(double))
                return Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t))
                return v.ValueKind == JsonValueKind.String ? Load(s, t) : null;
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray())
                    a.SetValue(Read(e, t.GetElementType()), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement e in v.EnumerateArray())
                    list.Add(Read(e, t.GetGenericArguments()[0]));
                return list;
            }
            object o = t == typeof(Color) ? new Color(0f, 0f, 0f, 1f)
                : t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            Fill(o, v);
            return o;
        }
    }
}
