// Stand-in for Unity's core engine (UnityEngine): the frame loop and life cycle that Unity's player runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
        static readonly Dictionary<Type, int> order = new Dictionary<Type, int>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool sorted = true;

        // Every exception a game script threw inside a message or coroutine (logged and swallowed, as Unity does).
        public static readonly List<Exception> Exceptions = new List<Exception>();
        // Raised once a frame after LateUpdate with (deltaTime, unscaledDeltaTime).
        public static event Action<float, float> Ticked;
        // Raised at the start of Reset (and kept), so that other stand-ins can clear their static state.
        public static event Action Resetting;

        public static void SetExecutionOrder(Type type, int executionOrder)
        {
            order[type] = executionOrder;
            sorted = false;
        }

        static int Order(Behaviour b) => order.TryGetValue(b.GetType(), out int o) ? o : 0;

        // Live GameObjects in creation order (inactive ones only when asked).
        public static IEnumerable<GameObject> AllObjects(bool includeInactive = false) => objects.Where(o => !o.destroyed && (includeInactive || o.activeInHierarchy)).ToArray();

        /// <summary>
        /// Runs one frame with no FixedUpdate, physics or rendering, unlike Unity's player loop:
        /// Start, Update, coroutines waiting on the frame, LateUpdate, end-of-frame coroutines and
        /// due destroys run in that order.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            Broadcast("Update", b => b.started);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready(false))
                {
                    c.Advance();
                }
            }
            RunStarts();
            Broadcast("LateUpdate", b => b.started);
            foreach (Action<float, float> tick in Ticked?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    tick(Time.deltaTime, Time.unscaledDeltaTime);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready(true))
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
            foreach (var d in destroys.ToArray())
            {
                if (d.time <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.obj);
                }
            }
            SceneManagement.SceneManager.EndFrame();
        }

        public static void Run(float seconds, float step = 0.1f)
        {
            for (int i = (int)Math.Round(seconds / step); i > 0; i--)
            {
                Step(step);
            }
        }

        public static void SendMouse(GameObject target, string message) => Send(target, message);
        public static void ApplicationFocus(bool hasFocus) => Broadcast("OnApplicationFocus", b => true, hasFocus);
        public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", b => true, paused);

        // Ends the old game as the end of its process does (every object gone, none of its scripts called again) and
        // forgets all hooks, time and input so that another game can start in this process.
        public static void Reset()
        {
            Resetting?.Invoke();
            // Unlike Unity at quit, objects are only marked destroyed, so no OnApplicationQuit,
            // OnDisable or OnDestroy is sent.
            foreach (GameObject go in objects)
            {
                go.components.ForEach(c => c.destroyed = true);
                go.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            destroys.Clear();
            Exceptions.Clear();
            order.Clear();
            Ticked = null;
            sorted = true;
            Time.Reset();
            Input.Reset();
            // Sets a fixed 1080 by 1920 portrait size in place of the device's real screen size.
            Screen.width = 1080;
            Screen.height = 1920;
            LayerMask.names.Clear();
            SceneManagement.SceneManager.Reset();
            JsonAssets.ReferenceResolver = null;
            Resources.cache.Clear();
        }

        public static void SetLayer(int index, string name) => LayerMask.names[index] = name;

        // Sends a message to every script on the object, as Unity's SendMessage.
        public static void Send(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.live)
                {
                    Call(b, message, args);
                }
            }
        }

        static void Broadcast(string message, Func<Behaviour, bool> when, params object[] args)
        {
            if (!sorted)
            {
                behaviours.RemoveAll(b => b.destroyed);
                // Behaviours with equal execution order keep their registration order, which Unity
                // does not promise.
                var list = behaviours.OrderBy(Order).ToList();
                behaviours.Clear();
                behaviours.AddRange(list);
                sorted = true;
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.live && !b.destroyed && when(b) && b is MonoBehaviour)
                {
                    Call(b, message, args);
                }
            }
        }

        internal static void Register(Behaviour b)
        {
            behaviours.Add(b);
            sorted = false;
        }

        static MethodInfo Method(Type type, string name, int argc)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethod);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        static void Call(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), message, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                // Starts a coroutine for any message whose method returns an IEnumerator, whereas
                // Unity allows this only for messages that may be coroutines, such as Start, and
                // rejects it for Update.
                if (m.Invoke(b, args) is IEnumerator routine && b is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        public static void LogException(Exception e)
        {
            Exceptions.Add(e);
            StackFrame frame = new StackTrace(e, true).GetFrames().FirstOrDefault(f => IsGame(f.GetMethod()?.DeclaringType));
            string at = "?";
            if (frame != null)
            {
                // Iterators and lambdas live in generated types such as Player+<Routine>d__5 or Player+<>c.
                Type t = frame.GetMethod().DeclaringType;
                string m = frame.GetMethod().Name;
                for (; t.Name.StartsWith("<") && t.DeclaringType != null; t = t.DeclaringType)
                {
                    m = t.Name.Length > 2 && t.Name[1] != '>' ? t.Name : m;
                }
                m = m.StartsWith("<") && m.IndexOf('>') > 1 ? m.Substring(1, m.IndexOf('>') - 1) : m;
                at = $"{t.FullName}.{m}" + (frame.GetFileName() != null ? $" ({System.IO.Path.GetFileName(frame.GetFileName())}:{frame.GetFileLineNumber()})" : "");
            }
            Debug.Write("exception", $"{e.GetType().Name}: {e.Message} at {at}" + (Environment.GetEnvironmentVariable("CF_TRACE") != null ? "\n" + e : ""));
        }

        static bool IsGame(Type t)
        {
            string asm = t?.Assembly.GetName().Name ?? "System";
            return t.Assembly != typeof(Engine).Assembly && !asm.StartsWith("System") && !asm.StartsWith("Microsoft") && asm != "mscorlib";
        }

        static List<Behaviour> Behaviours(GameObject root, List<Behaviour> list)
        {
            list.AddRange(root.components.OfType<Behaviour>());
            foreach (Transform child in root.transform.children.ToArray())
            {
                Behaviours(child.gameObject, list);
            }
            return list;
        }

        // The object became active in the hierarchy: Awake and OnEnable, lower execution order first.
        internal static void Activate(GameObject root)
        {
            foreach (Behaviour b in Behaviours(root, new List<Behaviour>()).OrderBy(Order).ToArray())
            {
                Wake(b);
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.live && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.live = true;
                Call(b, "OnEnable");
                if (!b.started)
                {
                    pendingStarts.Add(b);
                }
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (Behaviour b in Behaviours(root, new List<Behaviour>()))
            {
                if (b.live && !b.gameObject.activeInHierarchy)
                {
                    Disable(b);
                }
                (b as MonoBehaviour)?.StopAllCoroutines();
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Call(b, "OnDisable");
            }
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                Behaviour[] batch = pendingStarts.OrderBy(Order).ToArray();
                pendingStarts.Clear();
                foreach (Behaviour b in batch)
                {
                    if (b.live && !b.started && !b.destroyed)
                    {
                        b.started = true;
                        Call(b, "Start");
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    go._activeSelf = false;
                    Deactivate(go);
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.Skip(1).ToArray())
                {
                    DestroyNow(c);
                }
                go.transform.Link(null, 0);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                    (b as MonoBehaviour)?.StopAllCoroutines();
                    if (b.awoken)
                    {
                        Call(b, "OnDestroy");
                    }
                }
                c.destroyed = true;
                if (c.gameObject.components.Remove(c) && c is Behaviour)
                {
                    sorted = false;
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }
    }
}
