// Stand-in for the DOTween tweening library: the static entry points (DOTween.To, ToAlpha, Sequence, Kill), the enums
// and delegates, and the hidden driver that advances every tween with the engine's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only some of the library's eases exist in this stub. DOTween also has the Quart, Quint,
    /// Expo, Circ and Elastic families, InBounce, InOutBounce and others, so code that names one of
    /// those will not build against this stub.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack, OutBounce }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum PathType { Linear, CatmullRom }

    /// <summary>How a path tween would orient its target; orientation is only set with a look-at, which the game never asks for.</summary>
    public enum PathMode { Ignore, Full3D }

    /// <summary>
    /// This stub has only two modes. DOTween also has FastBeyond360 and WorldAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }

    /// <summary>
    /// Only Default exists here. DOTween also has Verbose and ErrorsOnly, and this stub ignores the
    /// value anyway.
    /// </summary>
    public enum LogBehaviour { Default }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenDriver driver;

        static DOTween()
        {
            EngineHost.Resetting += () =>
            {
                tweens.Clear();
                driver = null;
                defaultEaseType = Ease.OutQuad;
            };
        }

        /// <summary>Settings for recycling, safe mode and logging: this replacement always runs in safe mode and never recycles.</summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.Default)
        {
        }

        /// <summary>Pre-allocation of the tween pools; nothing is pooled here.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration)
        {
            return Make(getter, setter, endValue, duration,
                (a, b, t) => new Rect(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.width + (b.width - a.width) * t, a.height + (b.height - a.height) * t),
                (a, b) => new Rect(a.x + b.x, a.y + b.y, a.width + b.width, a.height + b.height));
        }

        /// <summary>Tweens only the alpha of a colour.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return To(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration);
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Register(s);
            return s;
        }

        /// <summary>Kills the running tweens whose id or target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && Matches(t, targetOrId))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        public static bool IsTweening(object targetOrId)
        {
            return tweens.Any(t => t.active && Matches(t, targetOrId));
        }

        static bool Matches(Tween t, object targetOrId)
        {
            return Equals(t.id, targetOrId) || Equals(t.target, targetOrId);
        }

        internal static ValueTweener<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            ValueTweener<T> t = new ValueTweener<T>(getter, setter, endValue, duration, lerp, add);
            t.ease = defaultEaseType;
            Register(t);
            return t;
        }

        static void Register(Tween t)
        {
            t.createdFrame = Time.frameCount;
            tweens.Add(t);
            if (driver == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<TweenDriver>();
            }
        }

        /// <summary>A tween placed in a sequence is driven by the sequence from then on.</summary>
        internal static void Detach(Tween t)
        {
            tweens.Remove(t);
        }

        /// <summary>One frame: every playing tween made before this frame moves on by the frame's time.</summary>
        internal static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.createdFrame == Time.frameCount)
                {
                    continue;
                }
                try
                {
                    t.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    t.active = false;
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>The hidden per-frame driver, on an object kept across scene loads.</summary>
    internal sealed class TweenDriver : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }

    /// <summary>The easing curves (Robert Penner's formulas).</summary>
    internal static class Eases
    {
        const float HalfPi = (float)(Math.PI / 2);

        public static float Evaluate(Ease ease, float t, float s)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            float u = 1f - t;
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - u * u;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - u * u * u;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: return 1f - u * u * ((s + 1f) * u - s);
                case Ease.InOutBack:
                    float s2 = s * 1.525f;
                    float d = t * 2f;
                    if (d < 1f)
                    {
                        return 0.5f * d * d * ((s2 + 1f) * d - s2);
                    }
                    d -= 2f;
                    return 0.5f * (d * d * ((s2 + 1f) * d + s2) + 2f);
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f;
            const float k = 2.75f;
            if (t < 1f / k)
            {
                return n * t * t;
            }
            if (t < 2f / k)
            {
                t -= 1.5f / k;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / k)
            {
                t -= 2.25f / k;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / k;
            return n * t * t + 0.984375f;
        }
    }
}
