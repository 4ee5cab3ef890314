// The start: does the Unity player's part for the game: the project settings, scene 0, the frames, and the player's
// input as typed commands.
using System;
using System.IO;
using System.Linq;
using ClickerFishing;
using ClickerFishing.Systems;
using ClickerFishing.Systems.States;
using ClickerFishing.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Host
{
    public class Game
    {
        /// <summary>
        /// One simulated frame is 0.05 s, so 20 frames make one second of game time.
        /// </summary>
        public const float FrameTime = 0.05f;
        readonly TextWriter output;
        bool paused;

        public Game(string dataPath, TextWriter output)
        {
            this.output = output;
            // Reset runs before anything is built, so objects and tweens left by an earlier Game
            // are gone; the DOTween stub kills its tweens on this event.
            Engine.Reset();
            // The game's static state starts as in a new process.
            ClickerFishing.Shop.Shop.isShopOpen = ClickerFishing.Shop.Shop.timeSkipActive = false;
            Application.persistentDataPath = dataPath;
            // The project settings: script execution order and layers.
            Engine.SetExecutionOrder(typeof(Global), -200);
            Engine.SetExecutionOrder(typeof(Globals), -100);
            Engine.SetLayer(13, "GridSlot");
            // Every scene index builds the same scene.
            SceneManager.SceneBuilder = index => GameScene.Build();
            JsonAssets.ReferenceResolver = GameScene.Resolve;

            var global = new GameObject("Global");
            // Global stays inactive while its children are added, so Global and its children wake
            // together once the hierarchy is complete.
            global.SetActive(false);
            global.AddComponent<Global>();
            var states = new GameObject("GameStateManager");
            states.transform.SetParent(global.transform);
            states.AddComponent<GameStateManager>();
            var splash = new GameObject("SplashScreen");
            splash.transform.SetParent(states.transform);
            splash.AddComponent<GameStateSplashScreen>();
            global.SetActive(true);
            // Prints each tutorial step as it starts.
            TutorialManager tutorial = null;
            var shown = TutorialManager.TutorialStateType.Null;
            Engine.Ticked += (deltaTime, unscaledDeltaTime) =>
            {
                // Written as a comparison rather than ??, because ?? skips Unity's null check for
                // destroyed objects.
                tutorial = tutorial != null ? tutorial : UnityEngine.Object.FindObjectOfType<TutorialManager>();
                if (tutorial != null && tutorial.currentStateType != shown)
                {
                    output.WriteLine("[tutorial] " + (shown = tutorial.currentStateType));
                }
            };
            // Waits at most 100 frames (5 s) for Globals to appear, then runs one more frame.
            for (int i = 0; i < 100 && UnityEngine.Object.FindObjectOfType<Globals>() == null; i++)
            {
                Engine.Step(FrameTime);
            }
            Engine.Step(FrameTime);
            // The lake's tiles are named by their place, so that commands can name one: GridSlot[column,row].
            foreach (GridSlot slot in UnityEngine.Object.FindObjectsOfType<GridSlot>())
            {
                slot.name = $"GridSlot[{slot.xIndex},{slot.yIndex}]";
            }
        }

        // Runs one command line; false once the game has quit.
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            string arg = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "wait":
                    // The invariant culture makes "0.5" parse on every machine. A missing number
                    // throws.
                    float seconds = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
                    // A paused application runs no frames; the game reads the wall clock (DateTime.Now), so that much
                    // real time passes.
                    if (paused)
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        break;
                    }
                    // The step is seconds/1200, clamped to 0.05–1. Up to 60 s this runs whole
                    // frames; from 60 s to 1200 s it runs 1200 steps; past 1200 s it runs 1-second
                    // steps, so "wait 3600" takes 3600 steps.
                    Engine.Run(seconds, Math.Clamp(seconds / 1200, FrameTime, 1f));
                    break;
                case "tap":
                    // Throws when no TapArea of type Main exists.
                    Press(UnityEngine.Object.FindObjectsOfType<TapArea>().First(t => t.type == TapArea.AreaType.Main).gameObject);
                    break;
                case "press":
                    // The text after "press " is taken whole, so names may contain spaces. "press"
                    // with no name throws.
                    Press(Find(line.Trim().Substring(6).Trim()));
                    break;
                case "drag":
                    // Needs two names; a missing second name throws.
                    Gesture(Find(arg), Find(words[2]));
                    break;
                case "key":
                    // "key LeftControl+S" holds each key before the last one, presses the last key
                    // for one frame, then releases them all. Each part must be a KeyCode name, or
                    // Enum.Parse throws.
                    foreach (string key in arg.Split('+').SkipLast(1))
                    {
                        Input.SetKey(Enum.Parse<KeyCode>(key), true);
                    }
                    Input.PressKey(Enum.Parse<KeyCode>(arg.Split('+').Last()));
                    Engine.Step(FrameTime);
                    foreach (string key in arg.Split('+'))
                    {
                        Input.SetKey(Enum.Parse<KeyCode>(key), false);
                    }
                    break;
                case "show":
                    foreach (TMP_Text text in Engine.AllObjects().SelectMany(o => o.GetComponents<TMP_Text>()).Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
                    {
                        // Newlines become " | " so that each text prints on one line.
                        output.WriteLine($"{text.name}: {text.text.Replace("\n", " | ")}");
                    }
                    break;
                case "pause":
                    paused = true;
                    Engine.ApplicationPause(true);
                    Engine.ApplicationFocus(false);
                    break;
                case "resume":
                    paused = false;
                    Engine.ApplicationPause(false);
                    Engine.ApplicationFocus(true);
                    Engine.Step(FrameTime);
                    break;
                case "quit":
                    // The game gets the same pause and focus-loss calls as an app sent to the
                    // background.
                    Execute("pause");
                    return false;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
            return true;
        }

        // The active object of that name; a path a/b names b under a.
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            // Only the trailing names have to match: "a/b" also finds x/a/b. When several objects
            // match, the last one wins.
            GameObject found = Engine.AllObjects().LastOrDefault(o =>
            {
                Transform t = o.transform;
                for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                {
                    if (t == null || t.name != names[i])
                    {
                        return false;
                    }
                }
                return true;
            });
            return found ?? throw new ArgumentException("No active object " + path);
        }

        static Vector2 ScreenPoint(GameObject target) => Camera.main.WorldToScreenPoint(target.transform.position);

        // A finger put on the object and lifted over `to` (a press when that is the object itself): UI objects get
        // pointer events, objects with a collider Unity's mouse messages.
        static void Press(GameObject target) => Gesture(target, target);

        static void Gesture(GameObject from, GameObject to)
        {
            Vector2 start = ScreenPoint(from), end = ScreenPoint(to);
            bool drag = from != to;
            // A Collider2D object gets mouse messages when dragged, or when pressed and it has no
            // pointer-down or click handler. Every other case uses pointer events.
            bool collider = from.GetComponent<Collider2D>() != null && (drag || from.GetComponent<IPointerDownHandler>() == null && from.GetComponent<IPointerClickHandler>() == null);
            Touch(start, TouchPhase.Began);
            if (collider)
            {
                Engine.SendMouse(from, "OnMouseDown");
            }
            else
            {
                EventSystem.Down(from, start);
            }
            if (drag && !collider)
            {
                EventSystem.BeginDrag(from, start);
            }
            Engine.Step(FrameTime);
            // A drag moves in four frames, to 25%, 50%, 75% and 100% of the way.
            for (int i = 1; drag && i <= 4; i++)
            {
                Vector2 point = Vector2.Lerp(start, end, i / 4f);
                Touch(point, TouchPhase.Moved);
                if (collider)
                {
                    // Mouse messages always go to the object the drag started on.
                    Engine.SendMouse(from, "OnMouseDrag");
                }
                else
                {
                    EventSystem.Drag(from, point);
                }
                Engine.Step(FrameTime);
            }
            Touch(end, TouchPhase.Ended);
            if (collider)
            {
                Engine.SendMouse(from, "OnMouseUp");
            }
            else if (drag)
            {
                // After a drag no click is sent.
                EventSystem.EndDrag(from, end);
                EventSystem.Up(from, end);
            }
            else
            {
                EventSystem.Up(from, end);
                EventSystem.Click(from, end);
            }
            Engine.Step(FrameTime);
            // Touches are cleared only after the last frame, so the ended touch is seen for one
            // frame.
            Input.ClearTouches();
            Input.SetMouse(end, false);
        }

        static void Touch(Vector2 point, TouchPhase phase)
        {
            Input.SetTouch(point, phase);
            // The mouse button is held until the touch ends, so mouse input mirrors the finger.
            Input.SetMouse(point, phase != TouchPhase.Ended);
        }
    }
}
