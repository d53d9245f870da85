// Stand-in for DOTween: a tween runner driven by the frame loop, the shortcuts and settings that the
// game uses, and the DOTweenPath and DOTweenAnimation components.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal, Fixed }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal bool unscaled, relative, paused, killed;
        internal TweenCallback onStepComplete, onComplete;
        internal Func<Tween, Action<float>> setup;
        Action<float> apply;

        float Position(float t) => loopType == LoopType.Yoyo && loopsDone % 2 == 1 ? 1 - t : t;

        /// <summary>Advances the tween; false once it has ended or its target is gone.</summary>
        internal bool Step(float dt)
        {
            if (killed || target is UnityEngine.Object o && o == null) return false;
            if (paused) return true;
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return true;
                dt = -delay;
                delay = 0;
            }
            apply ??= setup(this);
            elapsed += dt;
            while (elapsed >= duration)
            {
                elapsed = duration > 0 ? elapsed - duration : 0;
                apply(Position(1));
                loopsDone++;
                onStepComplete?.Invoke();
                if (loops >= 0 && loopsDone >= loops)
                {
                    onComplete?.Invoke();
                    return false;
                }
                if (killed) return false;
            }
            apply(Position(elapsed / duration));
            return true;
        }

        internal void Complete()
        {
            (apply ?? setup(this))(Position(1));
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static float OutQuad(float t) => 1 - (1 - t) * (1 - t);

        /// <summary>A tween whose setup, run when it starts, reads the start value and returns how to apply a point 0..1.</summary>
        internal static Tweener To(object target, float duration, Func<Tween, Action<float>> setup)
        {
            var t = new Tweener { target = target, duration = duration, setup = setup };
            tweens.Add(t);
            return t;
        }

        internal static Tweener To(object target, float duration, Func<float> get, Action<float> set, float endValue) =>
            To(target, duration, t =>
            {
                float from = get(), to = t.relative ? from + endValue : endValue;
                return p => set(from + (to - from) * OutQuad(p));
            });

        internal static Tweener To(object target, float duration, Func<Color> get, Action<Color> set, Color endValue) =>
            To(target, duration, t =>
            {
                Color from = get();
                return p => set(Color.Lerp(from, endValue, OutQuad(p)));
            });

        internal static void Update()
        {
            foreach (var t in tweens.ToList())
                if (!t.killed && !t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    t.killed = true;
                    tweens.Remove(t);
                }
        }

        public static int Kill(object target, bool complete = false)
        {
            var killed = tweens.Where(t => t.target == target && !t.killed).ToList();
            foreach (var t in killed)
            {
                t.killed = true;
                tweens.Remove(t);
                if (complete) t.Complete();
            }
            return killed.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>True runs the tween in unscaled time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            DOTween.To(target, duration, t =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = from + punch * (Mathf.Sin(Mathf.PI * p * (vibrato + 1)) * (1 - p));
            });

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(target, duration, () => target.position.y,
                y => target.position = new Vector3(target.position.x, y, target.position.z), endValue);

        public static Tweener DOColor(this Camera target, Color endValue, float duration) =>
            DOTween.To(target, duration, () => target.backgroundColor, c => target.backgroundColor = c, endValue);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            DOTween.To(target, duration, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue);
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(target, duration, () => target.color, c => target.color = c, endValue);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, duration, () => target.alpha, a => target.alpha = a, endValue);
    }

    public static class ShortcutExtensionsTextMeshProUGUI
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration) =>
            DOTween.To(target, duration, () => target.color.a,
                a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue);
    }

    /// <summary>Moves its object from where it was restarted through offsets, looping.</summary>
    public abstract class ABSAnimationComponent : Behaviour
    {
        public UpdateType updateType;
        public float delay, duration = 1;
        public int loops = -1;
        public LoopType loopType = LoopType.Yoyo;
        Tween tween;

        internal abstract Vector3[] Offsets();

        public void DORestart(bool fromHere = false)
        {
            DOTween.Kill(this);
            Vector3 start = transform.localPosition;
            Vector3[] path = new[] { Vector3.zero }.Concat(Offsets()).ToArray();
            tween = DOTween.To(this, duration, t => p =>
            {
                float at = p * (path.Length - 1);
                int i = Mathf.Min((int)at, path.Length - 2);
                transform.localPosition = start + Vector3.Lerp(path[i], path[i + 1], at - i);
            }).SetLoops(loops, loopType).SetDelay(delay);
        }

        public void DOPause()
        {
            if (tween != null) tween.paused = true;
        }
    }

    public class DOTweenPath : ABSAnimationComponent
    {
        public List<Vector3> wps = new List<Vector3>();
        internal override Vector3[] Offsets() => wps.ToArray();
    }

    /// <summary>Moves its object by endValueV3 and back.</summary>
    public class DOTweenAnimation : ABSAnimationComponent
    {
        public Vector3 endValueV3;
        internal override Vector3[] Offsets() => new[] { endValueV3 };
    }
}
