// Stand-in for Unity's core engine (UnityEngine): reads Unity-serialized assets (ScriptableObjects) from JSON files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    // Keys are the serialized C# field names; "$type" (a full type name) picks the class of an object. Sprites, clips,
    // materials and textures named by a string are blank placeholders; ScriptableObjects named by a string are loaded
    // from Resources; any other Object named by a string goes through ReferenceResolver. Missing keys keep the
    // initializer, except that a null string, array, list or [Serializable] object reads back empty, as in Unity.
    public static class JsonAssets
    {
        public static Func<Type, string, Object> ReferenceResolver;
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        static readonly Type[] placeholders = { typeof(Sprite), typeof(AudioClip), typeof(Material), typeof(Texture), typeof(Texture2D) };

        public static Object Load(string path)
        {
            string file = Path.Combine(Resources.Root, path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            string simple = Path.GetFileName(path);
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options);
            Type type = doc.RootElement.TryGetProperty("$type", out _) ? typeof(ScriptableObject)
                : FindType(simple, typeof(ScriptableObject)) ?? typeof(ScriptableObject);
            var asset = (Object)Value(type, doc.RootElement);
            asset.name = simple;
            return asset;
        }

        public static object Read(Type type, string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json, options);
            return Value(type, doc.RootElement);
        }

        public static void Fill(object target, JsonElement json)
        {
            foreach (var (f, engine) in Serializer.Fields(target.GetType()))
            {
                if (json.TryGetProperty(f.Name, out JsonElement v))
                {
                    f.SetValue(target, Value(f.FieldType, v));
                }
                else if (!engine && f.GetValue(target) == null)
                {
                    f.SetValue(target, Serializer.Empty(f.FieldType));
                }
            }
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // By full name, else by simple name; with a base type, only types derived from it.
        static Type FindType(string name, Type baseType = null)
        {
            string key = name + "|" + baseType;
            if (!types.TryGetValue(key, out Type type))
            {
                Type[] all = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                    .Where(t => baseType == null || baseType.IsAssignableFrom(t)).ToArray();
                types[key] = type = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name);
            }
            return type;
        }

        static object Value(Type type, JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (type.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
            }
            if (type == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (type == typeof(float) || type == typeof(double))
            {
                return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), type);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                string text = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type);
            }
            if (e.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(type))
            {
                string s = e.GetString();
                if (placeholders.Contains(type))
                {
                    var p = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type);
                    p.name = s;
                    return p;
                }
                Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? Resources.Load(s) : ReferenceResolver?.Invoke(type, s);
                return type.IsInstanceOfType(o) ? o : null;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => Value(et, x)).ToArray();
                if (type.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Length);
                    Array.Copy(items, a, items.Length);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException($"JSON {e.ValueKind} for {type.Name}");
            }
            if (e.TryGetProperty("$type", out JsonElement tn))
            {
                string name = tn.GetString();
                type = FindType(name) ?? throw new TypeLoadException("No type " + name);
            }
            object target = type == typeof(Color) ? new Color(0, 0, 0, 1) : Serializer.New(type);
            Fill(target, e);
            return target;
        }
    }
}
