// Stand-in for DOTween (DG.Tweening core): tweens and sequences advance with the engine's frame time, set their targets'
// values, run their callbacks, honour delays, loops, kill and complete. Every ease is linear.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T1 startValue;
        internal T2 endValue;
        internal Func<T1, T2, float, T1> lerp;

        internal override void Begin() => startValue = getter();

        internal override void Set(float t, int loop)
        {
            if (!TargetGone)
            {
                setter(lerp(startValue, endValue, t));
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct QuaternionOptions
    {
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The eases the game names; all of them run linear here.
    public enum Ease
    {
        Unset, Linear, InQuad, OutQuad, InOutQuad, InQuint, OutSine, InElastic, OutElastic, InOutElastic, InBack, OutBack,
        OutBounce, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast
    }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal bool active = true, started, completed;
        internal float position;
        internal float at;
        internal Sequence parent;

        // Delay plus all loops: a nested tween's length inside its sequence.
        internal float Full => delay + (loops < 0 ? float.PositiveInfinity : duration * loops);
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal virtual void Begin()
        {
        }

        internal abstract void Set(float t, int loop);

        // Puts the tween at time p since it was first played (delay included), running its callbacks on the way.
        internal void Goto(float p)
        {
            if (p < delay || completed)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
                Fire(onStart);
            }
            float q = p - delay;
            bool done = loops >= 0 && q >= duration * loops;
            int loop = done ? loops - 1 : duration > 0 ? (int)(q / duration) : 0;
            float t = done || duration <= 0 ? 1 : (q - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1 - t;
            }
            Set(t, loop);
            Fire(onUpdate);
            if (done)
            {
                completed = true;
                Fire(onComplete);
            }
        }

        internal static void Fire(TweenCallback callback)
        {
            if (!DOTween.muted)
            {
                callback?.Invoke();
            }
        }

        internal void Complete(bool withCallbacks)
        {
            if (!active || completed)
            {
                return;
            }
            bool was = DOTween.muted;
            // With withCallbacks false this stub silences every callback, onComplete included. In
            // DOTween the flag only governs a sequence's inner callbacks, and OnComplete still
            // runs.
            DOTween.muted = !withCallbacks;
            // An endless tween is cut to one loop and completed here. DOTween leaves a tween with
            // infinite loops unchanged on Complete.
            if (loops < 0)
            {
                loops = 1;
            }
            position = Full;
            Goto(position);
            DOTween.muted = was;
            Remove();
        }

        internal void Kill(bool complete)
        {
            if (complete)
            {
                Complete(true);
            }
            Remove();
        }

        internal void Remove()
        {
            active = false;
            DOTween.tweens.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();
        internal float lastAt;
        int lastLoop;

        internal void Add(Tween t, float time)
        {
            DOTween.tweens.Remove(t);
            t.parent = this;
            t.at = lastAt = time;
            items.Add(t);
            duration = Math.Max(duration, time + t.Full);
        }

        internal override void Set(float t, int loop)
        {
            if (loop != lastLoop)
            {
                // A new loop rewinds the nested tweens to their start values.
                lastLoop = loop;
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (items[i].started)
                    {
                        items[i].completed = false;
                        items[i].Set(0, 0);
                    }
                }
            }
            float time = t * duration;
            foreach (Tween item in items.ToArray())
            {
                if (time >= item.at)
                {
                    item.Goto(time - item.at);
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static bool muted;

        static DOTween() => Engine.Resetting += () => KillAll();

        // Runs all playing tweens one frame on; hooked to the engine's frame loop when a tween is made.
        static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.Remove();
                    continue;
                }
                t.position += deltaTime;
                t.Goto(t.position);
                if (t.completed)
                {
                    t.Remove();
                }
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            Engine.Ticked -= Tick;
            Engine.Ticked += Tick;
            tweens.Add(t);
            return t;
        }

        internal static TweenerCore<T1, T2, TOptions> Make<T1, T2, TOptions>(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp) where TOptions : struct
        {
            return Add(new TweenerCore<T1, T2, TOptions> { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp });
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make<float, float, Plugins.Options.FloatOptions>(null, getter, setter, endValue, duration, ShortcutExtensions.F);
        }

        public static TweenerCore<Color, Color, Plugins.Options.ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make<Color, Color, Plugins.Options.ColorOptions>(null, getter, setter, endValue, duration, (a, b, t) => Color.Lerp(a, b, t));
        }

        // Completes the playing tweens with this target or id; returns how many.
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            return Each(targetOrId, t => t.Complete(withCallbacks));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return Each(targetOrId, t => t.Kill(complete));
        }

        public static int KillAll(bool complete = false)
        {
            return Each(null, t => t.Kill(complete));
        }

        static int Each(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && (targetOrId == null || Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    action(t);
                    n++;
                }
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, s.duration);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, s.lastAt);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>
        /// DOTween shapes a tween's progress with the chosen ease, OutQuad by default; this stub
        /// drops the value.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        /// <summary>
        /// The curve is ignored as well, whereas DOTween evaluates it to get the progress.
        /// </summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween => t;

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            t.id = objectId;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, LoopType.Restart);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null && t.parent == null)
            {
                t.Complete(withCallbacks);
            }
        }

        public static bool IsPlaying(this Tween t) => t != null && t.active && !t.completed;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.parent == null)
            {
                t.Kill(complete);
            }
        }

        // Tweens play from the frame after they are made (autoplay), so Play has nothing left to start.
        public static T Play<T>(this T t) where T : Tween => t;
    }
}
