// Stand-in for Unity's core engine (UnityEngine): Input, whose state the host sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), release = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked in this stub, so buttons 1 and 2 always read false here and in
        /// the Down and Up forms, unlike Unity, which reports the right and middle buttons as well.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKey => held.Count > 0 || mouseHeld;
        public static bool anyKeyDown => down.Count > 0 || mouseDown;
        /// <summary>
        /// Every axis reads 0 in this stub, whereas Unity returns the current value of the named
        /// axis from its Input Manager and throws for a name that is not set up there.
        /// </summary>
        public static float GetAxis(string axisName) => 0;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];

        // Host side: the pointer moves to pos; a change of held raises the down or up flag for this frame.
        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            mouseDown |= pressed && !mouseHeld;
            mouseUp |= !pressed && mouseHeld;
            mouseHeld = pressed;
        }

        // Host side: the one finger is at pos in the given phase. After the frame Began turns Stationary, Ended goes away.
        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            Vector2 last = touchList.Count > 0 ? touchList[0].position : position;
            touchList.Clear();
            touchList.Add(new Touch { position = position, phase = phase, deltaPosition = position - last, tapCount = 1 });
        }

        public static void ClearTouches() => touchList.Clear();

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key))
            {
                down.Add(key);
            }
            else if (!pressed && held.Remove(key))
            {
                up.Add(key);
            }
        }

        // Host side: the key goes down this frame and comes up at the next.
        public static void PressKey(KeyCode key)
        {
            SetKey(key, true);
            release.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in release.ToArray())
            {
                SetKey(k, false);
            }
            release.Clear();
            mouseDown = mouseUp = false;
            for (int i = touchList.Count - 1; i >= 0; i--)
            {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    touchList.RemoveAt(i);
                }
                else
                {
                    t.phase = TouchPhase.Stationary;
                    t.deltaPosition = Vector2.zero;
                    touchList[i] = t;
                }
            }
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            release.Clear();
            touchList.Clear();
            mouseHeld = mouseDown = mouseUp = false;
            mousePosition = Vector3.zero;
        }
    }
}
