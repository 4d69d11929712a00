// Stand-in for DOTween: a small working replacement for DOTween's tweens: only what the game calls.
// Tweens advance in the Update of a runner that is put into the scene on first use.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutQuart, InBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T x);

    public abstract class Tween
    {
        internal Object target;
        internal bool hasTarget, relative, started, killed;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal Action begin;          // takes the start value
        internal Action<float> apply;   // sets the value at an eased fraction

        internal Tween()
        {
        }

        internal bool targetGone
        {
            get { return hasTarget && target == null; }
        }

        // Advances by dt; true once the last loop has ended
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
            {
                return false;
            }
            Begin();
            float time = elapsed - delay;
            if (duration <= 0f || (loops >= 0 && time >= duration * loops))
            {
                Finish();
                return loops >= 0;
            }
            int loop = (int)(time / duration);
            Show(loop, time / duration - loop);
            return false;
        }

        // Jumps to the end of the last loop
        internal void Finish()
        {
            Begin();
            Show(Math.Max(loops, 1) - 1, 1f);
        }

        private void Begin()
        {
            if (!started)
            {
                started = true;
                begin();
            }
        }

        private void Show(int loop, float f)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                f = 1f - f;
            }
            Ease e = ease != Ease.Unset ? ease : this is Sequence ? Ease.Linear : Ease.OutQuad;
            apply(f >= 1f ? 1f : Evaluate(e, f));
        }

        private static float Evaluate(Ease e, float f)
        {
            const float pi = Mathf.PI;
            switch (e)
            {
                case Ease.Linear: return f;
                case Ease.InSine: return 1f - Mathf.Cos(f * pi / 2f);
                case Ease.OutSine: return Mathf.Sin(f * pi / 2f);
                case Ease.InOutSine: return (1f - Mathf.Cos(f * pi)) / 2f;
                case Ease.InQuad: return f * f;
                case Ease.InOutQuad: return f < 0.5f ? 2f * f * f : 1f - 2f * (1f - f) * (1f - f);
                case Ease.OutQuart: return 1f - (1f - f) * (1f - f) * (1f - f) * (1f - f);
                case Ease.InBack: return f * f * (2.70158f * f - 1.70158f);
                default: return f * (2f - f);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    /// <summary>
    /// Here a Sequence is a single tween with its own begin and apply, and it has no Append or
    /// Join. DOTween's Sequence chains other tweens.
    /// </summary>
    public sealed class Sequence : Tween
    {
        internal Sequence()
        {
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(null, duration, () => getter(), c => setter(c),
                (a, rel) => rel ? new Color(a.r + endValue.r, a.g + endValue.g, a.b + endValue.b, a.a + endValue.a) : endValue,
                Color.LerpUnclamped);
        }

        // A tweener from the value at its start to end(start, relative)
        internal static Tweener Make<T>(Object target, float duration, Func<T> get, Action<T> set,
            Func<T, bool, T> end, Func<T, T, float, T> lerp)
        {
            var t = new Tweener();
            T from = default(T), to = default(T);
            t.begin = () =>
            {
                from = get();
                to = end(from, t.relative);
            };
            t.apply = e => set(e == 1f ? to : lerp(from, to, e));
            return Add(t, target, duration);
        }

        internal static T Add<T>(T t, Object target, float duration) where T : Tween
        {
            t.target = target;
            t.hasTarget = !ReferenceEquals(target, null);
            t.duration = duration;
            DOTweenComponent.Add(t);
            return t;
        }
    }

    // The runner; a new one (without the old tweens) once the scene was cleared
    public class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent instance;
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                tweens.Clear();
                instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static int Kill(Object target, bool complete)
        {
            List<Tween> found = tweens.FindAll(t => ReferenceEquals(t.target, target));
            foreach (Tween t in found)
            {
                Kill(t);
                if (complete)
                {
                    t.Finish();
                    t.onComplete?.Invoke();
                }
            }
            return found.Count;
        }

        private static void Kill(Tween t)
        {
            t.killed = true;
            tweens.Remove(t);
        }

        // Tweens made during this pass wait for the next
        private void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.targetGone)
                {
                    Kill(t);
                }
                else if (t.Step(Time.deltaTime))
                {
                    Kill(t);
                    t.onComplete?.Invoke();
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // Settings that decide the start are ignored once the tween has started
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (!t.started)
            {
                t.relative = true;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            // This stub changes the loops of a tween that is already running, while DOTween's
            // SetLoops has no effect once the tween has started.
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
