// Stand-in for Unity's core engine (UnityEngine): Object (Unity's null, Destroy, Instantiate, Find) and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        /// <summary>
        /// Equals compares references only, so a destroyed object's Equals(null) gives false here,
        /// while Unity's Equals treats a destroyed object as null, just as its == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.destroys.Add((obj, Time.time + t));
            }
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    found.AddRange(go.components.Where(type.IsInstanceOfType));
                    if (type.IsInstanceOfType(go))
                    {
                        found.Add(go);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);

        // Copies the hierarchy of the original's GameObject; references into the copied hierarchy point at the copies.
        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CopyTree(source, map, true);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component)
                {
                    Serializer.CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            t.Link(parent, t.children.Count);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (worldStays)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            root._activeSelf = source._activeSelf;
            if (root.activeInHierarchy)
            {
                Engine.Activate(root);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, bool isRoot)
        {
            var go = new GameObject(source.name);
            go._activeSelf = isRoot ? false : source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            if (source.transform.GetType() != typeof(Transform))
            {
                go.AddComponentRaw(source.transform.GetType());
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = go.AddComponentRaw(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map, false).transform.Link(go.transform, go.transform.children.Count);
            }
            return go;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
