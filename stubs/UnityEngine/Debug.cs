// Stand-in for Unity's core engine (UnityEngine): Debug logging to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // When set, receives (kind, message) instead of the console; kind is "log", "warning", "error" or "exception".
        public static Action<string, string> Handler;
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Write("error", message);
        public static void Log(object message, Object context) => Write("log", message);
        public static void LogWarning(object message, Object context) => Write("warning", message);
        public static void LogError(object message, Object context) => Write("error", message);
        public static void LogFormat(string format, params object[] args) => Write("log", string.Format(format, args));
        public static void LogException(Exception exception) => Engine.LogException(exception);

        internal static void Write(string kind, object message)
        {
            if (Handler != null)
            {
                Handler(kind, message?.ToString() ?? "Null");
            }
            else
            {
                Console.Out.WriteLine($"[{kind}] {message ?? "Null"}");
            }
        }
    }
}
