// Stand-in for DOTween's shortcut extensions (DG.Tweening: ShortcutExtensions, the UI and Sprite modules, and DOTween Pro's
// TextMeshPro shortcuts): each makes a tween of one value of its target.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float F(float a, float b, float t) => a + (b - a) * t;
        static Vector3 V(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        internal static float Wave(float t, int vibrato) => (float)Math.Sin(t * vibrato * Math.PI) * (1 - t);

        static TweenerCore<Vector3, Vector3, VectorOptions> To(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, Func<Vector3, Vector3, float, Vector3> lerp = null)
        {
            return DOTween.Make<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration, lerp ?? V);
        }

        // Moves by the part of byValue not yet done, so that other tweens on the same value add up.
        static Tweener Blend(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 byValue, float duration)
        {
            Vector3 done = Vector3.zero;
            return To(target, getter, setter, byValue, duration, (a, b, t) =>
            {
                Vector3 v = getter() + b * t - done;
                done = b * t;
                return v;
            });
        }

        // Shakes around the start value, back to it at the end.
        static Tweener Punch(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato)
        {
            return To(target, getter, setter, punch, duration, (a, b, t) => a + b * Wave(t, vibrato));
        }

        /// <summary>
        /// snapping is ignored throughout this file. In DOTween, snapping true rounds the tweened
        /// values to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.position, x => target.position = x, new Vector3(endValue, 0, 0), duration, (a, b, t) => new Vector3(F(a.x, b.x, t), target.position.y, target.position.z));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.localPosition, x => target.localPosition = x, new Vector3(0, endValue, 0), duration, (a, b, t) => new Vector3(target.localPosition.x, F(a.y, b.y, t), target.localPosition.z));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// The Euler angles are interpolated one component at a time from the start's eulerAngles.
        /// A turn from 350 to 10 degrees therefore sweeps 340 degrees back through 180, where
        /// DOTween's Fast mode takes the short 20-degree way.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make<Quaternion, Vector3, QuaternionOptions>(target, () => target.rotation, x => target.rotation = x, endValue, duration, (a, b, t) => Quaternion.Euler(V(a.eulerAngles, b, t)));
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            return Blend(target, () => target.position, x => target.position = x, byValue, duration);
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            return Blend(target, () => target.localPosition, x => target.localPosition = x, byValue, duration);
        }

        /// <summary>
        /// elasticity is unused here and in the other punch shortcuts, so the shake is always the
        /// same decaying sine wave. In DOTween, elasticity sets how far the punch swings back past
        /// the start: 0 gives no swing past it and 1 a full swing in the opposite direction.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localScale, x => target.localScale = x, punch, duration, vibrato);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localEulerAngles, x => target.localEulerAngles = x, punch, duration, vibrato);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // Fades the alpha alone, keeping the colour the target has at each step.
        internal static TweenerCore<Color, Color, ColorOptions> Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return DOTween.Make<Color, Color, ColorOptions>(target, getter, setter, new Color(0, 0, 0, endValue), duration, (a, b, t) =>
            {
                Color c = getter();
                c.a = F(a.a, b.a, t);
                return c;
            });
        }
    }

    public static class DOTweenModuleUI
    {
        static Vector2 V(Vector2 a, Vector2 b, float t) => a + (b - a) * t;

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, V);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(endValue, 0), duration, (a, b, t) => new Vector2(ShortcutExtensions.F(a.x, b.x, t), target.anchoredPosition.y));
        }

        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return DOTween.Make<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, punch, duration, (a, b, t) => a + b * ShortcutExtensions.Wave(t, vibrato));
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Make<Color, Color, ColorOptions>(target, () => target.color, x => target.color = x, endValue, duration, Color.Lerp);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Fade(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make<float, float, FloatOptions>(target, () => target.alpha, x => target.alpha = x, endValue, duration, ShortcutExtensions.F);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.Fade(target, () => target.color, x => target.color = x, endValue, duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration)
        {
            return ShortcutExtensions.Fade(target, () => target.color, x => target.color = x, endValue, duration);
        }
    }
}
