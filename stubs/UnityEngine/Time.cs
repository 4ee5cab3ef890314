// Stand-in for Unity's core engine (UnityEngine): Time, Screen and Application.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static double scaled, unscaled;

        public static float time => (float)scaled;
        public static float deltaTime { get; private set; }
        public static float unscaledTime => (float)unscaled;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Follows the simulated clock moved by Advance; Unity's reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaled;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaled += dt;
            deltaTime = dt * timeScale;
            scaled += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            scaled = unscaled = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = AppContext.BaseDirectory;
        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs; Unity opens the address, and Quit below likewise only logs instead of closing
        /// the player.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => Debug.Log("Quit");
    }
}
