// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases and the manager, stepped each frame by a hidden
// MonoBehaviour driver (made lazily, kept with DontDestroyOnLoad, made again once it is destroyed).
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    /// <summary>
    /// A tween or sequence. Time runs after the delay; the first step captures the start values (Startup), then
    /// each step renders the position inside the current loop.
    /// </summary>
    public abstract class Tween
    {
        internal const float Epsilon = 1e-4f;   // float steps that come this close to an end reach it
        public float timeScale = 1f;
        public object id;
        public object target;
        public TweenCallback onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;
        internal TweenCallback onStart;
        internal float duration, delay, elapsedDelay, fullPosition;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal bool isRelative, isIndependentUpdate, autoKill = true, isPlaying = true, started, isComplete;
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
            dt *= timeScale;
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

        /// <summary>Moves to a position counted over all loops; fires start, step, update and complete.</summary>
        internal void Goto(float to)
        {
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active)
                {
                    return;
                }
            }
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            to = Mathf.Max(0f, to);
            bool end = to >= total - Epsilon;
            int before = completedLoops, loop = 0;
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
            onUpdate?.Invoke();
            for (int i = before; i < completedLoops; i++)
            {
                onStepComplete?.Invoke();
            }
            if (end && !isComplete)
            {
                isComplete = true;
                isPlaying = false;
                onComplete?.Invoke();
                if (autoKill && sequenceParent == null)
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
                onPlay?.Invoke();
            }
        }

        internal void DoPause()
        {
            if (active && isPlaying)
            {
                isPlaying = false;
                onPause?.Invoke();
            }
        }

        /// <summary>Back to the start values, paused; the delay runs again when includeDelay.</summary>
        internal virtual void DoRewind(bool includeDelay)
        {
            if (started)
            {
                Render(0, 0f);
            }
            fullPosition = 0f;
            completedLoops = 0;
            isComplete = false;
            isPlaying = false;
            if (includeDelay)
            {
                elapsedDelay = 0f;
            }
            onRewind?.Invoke();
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
            public TweenCallback callback;
            public float at;
            public bool fired;
        }

        readonly List<Entry> entries = new List<Entry>();
        float lastInsert, lastPosition;
        int lastLoop;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal Sequence Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null)
            {
                return this;
            }
            DOTween.tweens.Remove(t);
            at += t.delay;
            t.delay = t.elapsedDelay = 0f;
            t.loops = t.loops < 0 ? 1 : t.loops;
            t.autoKill = false;
            t.sequenceParent = this;
            entries.Add(new Entry { tween = t, at = at });
            lastInsert = at;
            duration = Mathf.Max(duration, at + t.duration * t.loops);
            return this;
        }

        internal Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        internal Sequence Join(Tween t)
        {
            return Insert(lastInsert, t);
        }

        internal Sequence InsertCallback(float at, TweenCallback callback)
        {
            entries.Add(new Entry { callback = callback, at = at });
            duration = Mathf.Max(duration, at);
            return this;
        }

        internal Sequence Interval(float interval, bool prepend)
        {
            if (prepend)
            {
                foreach (var e in entries)
                {
                    e.at += interval;
                }
            }
            duration += interval;
            return this;
        }

        internal override void Startup()
        {
        }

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

        internal override void DoRewind(bool includeDelay)
        {
            ResetNested();
            lastLoop = 0;
            base.DoRewind(includeDelay);
        }

        void ResetNested()
        {
            MoveTo(0f, false);
            foreach (var e in entries)
            {
                e.fired = false;
                if (e.tween != null)
                {
                    e.tween.isComplete = false;
                    e.tween.completedLoops = 0;
                    e.tween.fullPosition = 0f;
                }
            }
        }

        /// <summary>
        /// Renders the tweens that p reaches, and takes back those it went back past (in order going forward,
        /// backwards going back); fires the callbacks passed going forward.
        /// </summary>
        void MoveTo(float p, bool fire = true)
        {
            bool forward = p >= lastPosition;
            lastPosition = p;
            for (int n = 0; n < entries.Count && active; n++)
            {
                var e = entries[forward ? n : entries.Count - 1 - n];
                if (e.callback != null)
                {
                    if (p < e.at)
                    {
                        e.fired = false;
                    }
                    else if (fire && forward && !e.fired)
                    {
                        e.fired = true;
                        e.callback();
                    }
                    continue;
                }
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
                if (e.tween != null)
                {
                    e.tween.sequenceParent = null;
                    e.tween.DoKill(false);
                }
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

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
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

        /// <summary>Kills every tween whose target or id is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return ForEach(targetOrId, t => t.DoKill(complete));
        }

        public static int KillAll(bool complete = false)
        {
            return ForEach(null, t => t.DoKill(complete));
        }

        public static int Play(object targetOrId)
        {
            return ForEach(targetOrId, t => t.DoPlay());
        }

        public static int Pause(object targetOrId)
        {
            return ForEach(targetOrId, t => t.DoPause());
        }

        public static int Restart(object targetOrId, bool includeDelay = true)
        {
            return ForEach(targetOrId, t => { t.DoRewind(includeDelay); t.DoPlay(); });
        }

        static bool Matches(Tween t, object targetOrId)
        {
            return targetOrId == null || Equals(t.target, targetOrId) || Equals(t.id, targetOrId);
        }

        static int ForEach(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && Matches(t, targetOrId))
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

        internal static void Update(float deltaTime, float unscaledDeltaTime)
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
                t.Step(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
        }

        internal static Coroutine WaitFor(Tween t)
        {
            return driver != null ? driver.StartCoroutine(driver.WaitForCompletion(t)) : null;
        }
    }

    /// <summary>The standard ease formulas (Penner's), with DOTween's overshoot 1.70158.</summary>
    public static class EaseManager
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            if (ease >= Ease.InQuad && ease <= Ease.InOutQuint)
            {
                int power = (ease - Ease.InQuad) / 3 + 2, kind = (ease - Ease.InQuad) % 3;
                return kind == 0 ? Mathf.Pow(t, power) : kind == 1 ? 1f - Mathf.Pow(1f - t, power)
                    : t < 0.5f ? 0.5f * Mathf.Pow(2f * t, power) : 1f - 0.5f * Mathf.Pow(2f - 2f * t, power);
            }
            float s = Overshoot, p = 0.3f;
            switch (ease)
            {
                case Ease.Unset:
                    return Evaluate(Ease.OutQuad, t);
                case Ease.InSine:
                    return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine:
                    return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine:
                    return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InExpo:
                    return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
                case Ease.InCirc:
                    return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc:
                    return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InElastic:
                    return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - p / 4f) * 2f * Mathf.PI / p);
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - p / 4f) * 2f * Mathf.PI / p) + 1f;
                case Ease.InOutElastic:
                    p = 0.45f;
                    if (t <= 0f || t >= 1f)
                    {
                        return t;
                    }
                    t = 2f * t - 1f;
                    return t < 0f ? -0.5f * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - p / 4f) * 2f * Mathf.PI / p)
                        : 0.5f * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - p / 4f) * 2f * Mathf.PI / p) + 1f;
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * t * t * ((s + 1f) * t - s);
                    }
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                case Ease.InBounce:
                    return 1f - Bounce(1f - t);
                case Ease.OutBounce:
                    return Bounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
                default:
                    return t;
            }
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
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
                setter(custom == null ? lerp(startValue, endValue, loopType == LoopType.Incremental ? e + loop : e)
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
            DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void OnDestroy()
        {
            DOTween.Clear();
        }

        internal IEnumerator WaitForCompletion(Tween t)
        {
            while (t.active && !t.isComplete)
            {
                yield return null;
            }
        }
    }
}
