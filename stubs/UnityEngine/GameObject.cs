// Stand-in for Unity's core engine (UnityEngine): GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool keepOnLoad;
        [NonSerialized] Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            Engine.objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity rejects a layer outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            // A destroyed object makes this call return quietly in this stub, whereas Unity throws
            // MissingReferenceException on any use of a destroyed GameObject.
            if (value == _activeSelf || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy)
            {
                if (value)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (GameObject root in Engine.objects.Where(o => o.transform.parent is null && o.name == parts[0]))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component c = AddComponentRaw(componentType);
            if (c is Behaviour b && activeInHierarchy)
            {
                Engine.Wake(b);
            }
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(_transform))
                {
                    var t = (Transform)Activator.CreateInstance(type, true);
                    t.TakeOver(_transform);
                    _transform.destroyed = true;
                    components[0] = t;
                    t.gameObject = this;
                    _transform = t;
                }
                return _transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b)
            {
                Engine.Register(b);
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (includeInactive || go.activeInHierarchy)
            {
                found.AddRange(go.components.OfType<T>());
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Collect(child.gameObject, includeInactive, found);
                }
            }
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.components.OfType<T>());
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;

        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string tag) => _gameObject.tag == tag;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool live;
        [NonSerialized] internal bool started;
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (destroyed || !awoken || !gameObject.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    Engine.Wake(this);
                }
                else
                {
                    Engine.Disable(this);
                }
            }
        }

        // As Unity's native getter: reading a destroyed object throws.
        public bool isActiveAndEnabled => destroyed ? throw new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.") : live;
    }

    public class MissingReferenceException : System.Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
