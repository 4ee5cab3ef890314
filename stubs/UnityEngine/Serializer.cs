// Stand-in for Unity's core engine (UnityEngine): which fields Unity serializes, and their copy for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Game types: public or [SerializeField] fields that are not readonly or [NonSerialized]. Engine stand-in types
    // (this assembly): every field not marked [NonSerialized].
    internal static class Serializer
    {
        static readonly Dictionary<Type, (FieldInfo field, bool engine)[]> cache = new Dictionary<Type, (FieldInfo, bool)[]>();
        internal static readonly object Skip = new object();

        internal static (FieldInfo field, bool engine)[] Fields(Type type)
        {
            if (!cache.TryGetValue(type, out var fields))
            {
                var list = new List<(FieldInfo, bool)>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Serializer).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)))
                        {
                            list.Add((f, engine));
                        }
                    }
                }
                cache[type] = fields = list.ToArray();
            }
            return fields;
        }

        internal static bool IsSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // What a null serialized field of a game type reads back as in Unity: "", an empty array or list, a new instance.
        internal static object Empty(Type t)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            }
            return IsList(t) || (IsSerializable(t) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)) ? New(t) : null;
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var (f, engine) in Fields(source.GetType()))
            {
                object v = Copy(f.GetValue(source), f.FieldType, map, engine, depth);
                if (v != Skip)
                {
                    f.SetValue(target, v);
                }
            }
        }

        static object Copy(object v, Type type, Dictionary<Object, Object> map, bool engine, int depth)
        {
            if (depth > 10)
            {
                return Skip;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return engine ? Rebind((Delegate)v, map) : Skip;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(decimal) || (type.IsValueType && type.Assembly == typeof(Serializer).Assembly))
            {
                return v;
            }
            if (v == null)
            {
                return engine ? null : Empty(type) ?? Skip;
            }
            if (type == typeof(string))
            {
                return v;
            }
            // Nested containers (an array of arrays, a list of lists) are copied level by level
            // here, while Unity does not serialize nested container types at all.
            if (type.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Copy(a.GetValue(i), type.GetElementType(), map, engine, depth + 1);
                    if (e == Skip)
                    {
                        return Skip;
                    }
                    n.SetValue(e, i);
                }
                return n;
            }
            if (IsList(type))
            {
                Type et = type.GetGenericArguments()[0];
                var n = (IList)New(type);
                foreach (object item in (IList)v)
                {
                    object e = Copy(item, et, map, engine, depth + 1);
                    if (e == Skip)
                    {
                        return Skip;
                    }
                    if (e != null || !typeof(Delegate).IsAssignableFrom(et))
                    {
                        n.Add(e);
                    }
                }
                return n;
            }
            if ((IsSerializable(v.GetType()) || (engine && v.GetType().Assembly == typeof(Serializer).Assembly)) && !type.IsInterface)
            {
                object n = New(v.GetType());
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }

        // Calls on UnityEngine.Objects are kept and pointed at the copies; calls on anything else are dropped.
        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate call in d?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                if (call.Target is Object o)
                {
                    result = Delegate.Combine(result, Delegate.CreateDelegate(call.GetType(), map.TryGetValue(o, out Object m) ? m : o, call.Method));
                }
                else if (call.Target == null)
                {
                    result = Delegate.Combine(result, call);
                }
            }
            return result;
        }
    }
}
