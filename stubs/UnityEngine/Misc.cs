// Stand-in for Unity's core engine (UnityEngine): attributes, Resources, WWW and the Android bridge (absent here).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    // Assets are JSON files under Root (see JsonAssets); each path is read once.
    public static class Resources
    {
        public static string Root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (!cache.TryGetValue(path, out Object asset))
            {
                cache[path] = asset = JsonAssets.Load(path);
            }
            return asset;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        /// <summary>
        /// The type argument is ignored, so whatever asset is cached for the path comes back,
        /// whatever its type; Unity returns only an asset of the requested type, and otherwise
        /// null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) => Load(path);
    }

    // The request runs in the background; a coroutine yielding the WWW waits until it is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> request;

        public WWW(string url)
        {
            this.url = url;
            request = client.GetStringAsync(url);
        }

        public string url { get; }
        public bool isDone => request.IsCompleted;
        public string error => request.IsCompleted && !request.IsCompletedSuccessfully ? request.Exception?.GetBaseException().Message ?? "canceled" : null;
        public string text => request.IsCompletedSuccessfully ? request.Result : "";
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Dispose does nothing here and the request keeps running, unlike Unity, where disposing a
        /// WWW aborts a download that is still in progress.
        /// </summary>
        public void Dispose() { }
    }

    // No Java VM here: objects exist, statics are empty objects, calls return nothing.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default;
        public FieldType GetStatic<FieldType>(string fieldName) => typeof(FieldType) == typeof(AndroidJavaObject) ? (FieldType)(object)new AndroidJavaObject(fieldName) : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners whose target is a UnityEngine.Object survive Instantiate (remapped into the copy), like persistent calls.
    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public int listenerCount => calls.Count;
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public int listenerCount => calls.Count;
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        /// <summary>
        /// The name is built from the build index, for example "Scene2" for index 2, unlike Unity,
        /// which gives the name of the scene asset itself.
        /// </summary>
        public string name => "Scene" + buildIndex;
    }

    // LoadScene destroys every root object not kept by DontDestroyOnLoad at the end of the frame, then asks the host
    // to build the scene through SceneBuilder.
    public static class SceneManager
    {
        public static Action<int> SceneBuilder;
        static int active;
        static int? pending;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void EndFrame()
        {
            if (pending is int index)
            {
                pending = null;
                foreach (GameObject go in Engine.AllObjects(true))
                {
                    if (go.transform.parent is null && !go.keepOnLoad)
                    {
                        Engine.DestroyNow(go);
                    }
                }
                active = index;
                SceneBuilder?.Invoke(index);
            }
        }

        internal static void Reset()
        {
            SceneBuilder = null;
            active = 0;
            pending = null;
        }
    }
}
