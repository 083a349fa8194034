// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases and the manager, stepped each frame by a hidden
// MonoBehaviour driver (made lazily, kept with DontDestroyOnLoad, made again once it is destroyed).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Incremental is accepted but loops like Restart in this stub, since only Yoyo is handled when
    /// rendering, unlike DOTween, which adds the start-to-end change again on each new loop.
    /// </summary>
    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>The eases the game uses.</summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, OutQuart, InElastic, InBack, OutBack }

    /// <summary>
    /// A tween or sequence. Time runs after the delay; the first step captures the start values (Startup), then
    /// each step renders the position inside the current loop.
    /// </summary>
    public abstract class Tween
    {
        internal const float Epsilon = 1e-4f;   // float steps that come this close to an end reach it
        public object target;
        public TweenCallback onComplete, onKill;
        internal float duration, delay, elapsedDelay, fullPosition;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal bool isRelative, isPlaying = true, started, isComplete;
        internal Sequence sequenceParent;

        public bool active { get; internal set; } = true;

        internal abstract void Startup();

        internal abstract void Render(int loop, float position);

        internal void Step(float dt)
        {
            if (!isPlaying)
            {
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon)
                {
                    return;
                }
                dt = Mathf.Max(0f, elapsedDelay - delay);
            }
            Goto(fullPosition + dt);
        }

        /// <summary>Moves to a position counted over all loops; fires complete.</summary>
        internal void Goto(float to)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            to = Mathf.Max(0f, to);
            bool end = to >= total - Epsilon;
            int loop = 0;
            float position = 0f;
            if (end)
            {
                to = total;
                completedLoops = loops;
                loop = loops - 1;
                position = duration;
            }
            else
            {
                isComplete = false;
                if (duration > 0f)
                {
                    loop = (int)(to / duration);
                    position = to - loop * duration;
                }
                completedLoops = loop;
            }
            fullPosition = to;
            Render(loop, position);
            if (!active)
            {
                return;
            }
            if (end && !isComplete)
            {
                isComplete = true;
                isPlaying = false;
                onComplete?.Invoke();
                if (sequenceParent == null)
                {
                    DoKill(false);
                }
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active || sequenceParent != null && complete)
            {
                return;
            }
            if (complete)
            {
                DoComplete();
            }
            if (!active)
            {
                return;
            }
            active = false;
            isPlaying = false;
            DOTween.tweens.Remove(this);
            (this as Sequence)?.KillNested();
            onKill?.Invoke();
        }

        internal void DoComplete()
        {
            if (active && loops >= 0 && !isComplete)
            {
                elapsedDelay = delay;
                Goto(duration * loops);
            }
        }

        internal void DoPlay()
        {
            if (active && !isPlaying && !isComplete)
            {
                isPlaying = true;
            }
        }

        internal void DoPause()
        {
            if (active && isPlaying)
            {
                isPlaying = false;
            }
        }

        internal float Evaluate(float t)
        {
            return EaseManager.Evaluate(easeType, t);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>Tweens placed on a timeline; their own delays become intervals before them.</summary>
    public sealed class Sequence : Tween
    {
        class Entry
        {
            public Tween tween;
            public float at;
        }

        readonly List<Entry> entries = new List<Entry>();
        float lastPosition;
        int lastLoop;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal Sequence Append(Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null)
            {
                return this;
            }
            DOTween.tweens.Remove(t);
            float at = duration + t.delay;
            t.delay = t.elapsedDelay = 0f;
            t.loops = t.loops < 0 ? 1 : t.loops;
            t.sequenceParent = this;
            entries.Add(new Entry { tween = t, at = at });
            duration = Mathf.Max(duration, at + t.duration * t.loops);
            return this;
        }

        internal override void Startup()
        {
        }

        /// <summary>
        /// A sequence's ease is never read when it renders, so SetEase on a Sequence has no effect
        /// in this stub, unlike DOTween, which eases the whole timeline.
        /// </summary>
        internal override void Render(int loop, float position)
        {
            float p = loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - position : position;
            if (loop > lastLoop)
            {
                MoveTo(loopType == LoopType.Yoyo && (lastLoop & 1) == 1 ? 0f : duration);
                if (loopType != LoopType.Yoyo)
                {
                    ResetNested();
                }
            }
            else if (loop < lastLoop)
            {
                ResetNested();
            }
            lastLoop = loop;
            MoveTo(p);
        }

        void ResetNested()
        {
            MoveTo(0f);
            foreach (var e in entries)
            {
                e.tween.isComplete = false;
                e.tween.completedLoops = 0;
                e.tween.fullPosition = 0f;
            }
        }

        /// <summary>
        /// Renders the tweens that p reaches, and takes back those it went back past (in order going forward,
        /// backwards going back).
        /// </summary>
        void MoveTo(float p)
        {
            bool forward = p >= lastPosition;
            lastPosition = p;
            for (int n = 0; n < entries.Count && active; n++)
            {
                var e = entries[forward ? n : entries.Count - 1 - n];
                var t = e.tween;
                float total = t.duration * t.loops;
                float local = p >= duration - Epsilon || p >= e.at + total - Epsilon ? total : Mathf.Max(0f, p - e.at);
                if (t.active && (p >= e.at ? !t.isComplete || local < total : t.fullPosition > 0f || t.isComplete))
                {
                    t.Goto(local);
                }
            }
        }

        internal void KillNested()
        {
            foreach (var e in entries)
            {
                e.tween.sequenceParent = null;
                e.tween.DoKill(false);
            }
        }
    }

    /// <summary>The manager: creates tweens, steps them each frame, and finds them by target or id.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
        }

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
        }

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new TweenerCore<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
        }

        /// <summary>A virtual tween: calls setter with values from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return To(() => startValue, setter, endValue, duration);
        }

        /// <summary>Tweens only the alpha of a colour; the other channels are read fresh on each step.</summary>
        public static TweenerCore<Color> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = To(getter, c =>
            {
                var now = getter();
                now.a = c.a;
                setter(now);
            }, default(Color), duration);
            t.prepare = (start, end) => new Color(start.r, start.g, start.b, endValue);
            return t;
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>Kills every tween whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return ForEach(targetOrId, t => t.DoKill(complete));
        }

        public static int Play(object targetOrId)
        {
            return ForEach(targetOrId, t => t.DoPlay());
        }

        public static int Pause(object targetOrId)
        {
            return ForEach(targetOrId, t => t.DoPause());
        }

        static int ForEach(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && Equals(t.target, targetOrId))
                {
                    action(t);
                    n++;
                }
            }
            return n;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (driver == null)
            {
                if ((object)driver != null)
                {
                    Clear();
                }
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Clear()
        {
            foreach (var t in tweens)
            {
                t.active = t.isPlaying = false;
            }
            tweens.Clear();
        }

        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.DoKill(false);
                    continue;
                }
                t.Step(deltaTime);
            }
        }
    }

    /// <summary>The ease formulas (Penner's), with DOTween's overshoot 1.70158; Linear is the default case.</summary>
    public static class EaseManager
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine:
                    return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine:
                    return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutQuart:
                    return 1f - Mathf.Pow(1f - t, 4f);
                case Ease.InElastic:
                    return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - 0.3f / 4f) * 2f * Mathf.PI / 0.3f);
                case Ease.InBack:
                    return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                default:
                    return t;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value through a getter and a setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        internal readonly DOGetter<T> getter;
        internal readonly DOSetter<T> setter;
        internal T startValue, endValue;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        internal Func<T, T, T> prepare;     // final end value from the start and end values
        internal Func<T, float, T> custom;  // value from the start value and the eased time (shakes, punches)

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Mathf.Max(0f, duration);
            this.lerp = lerp;
            this.add = add;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (isRelative && custom == null)
            {
                endValue = add(startValue, endValue);
            }
            if (prepare != null)
            {
                endValue = prepare(startValue, endValue);
            }
        }

        internal override void Render(int loop, float position)
        {
            float t = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1)
            {
                t = 1f - t;
            }
            float e = Evaluate(t);
            try
            {
                setter(custom == null ? lerp(startValue, endValue, e)
                    : t >= 1f ? startValue : custom(startValue, e));
            }
            catch (Exception ex)
            {
                // Safe mode, as DOTween's: a setter that fails (its object gone) kills the tween.
                Debug.LogWarning("DOTween: a tween's target failed and the tween was killed: " + ex.Message);
                DoKill(false);
            }
        }
    }

    /// <summary>The hidden driver that steps every tween once a frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.Clear();
        }
    }
}
