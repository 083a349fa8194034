// Stand-in for DOTween (DG.Tweening): the settings, control and shortcut extension methods (transform, UI, TMP)
// that the game calls. Shakes are a plain deterministic oscillation that decays to the start value.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.started)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        /// <summary>The end value is taken as an offset from the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (!t.started)
            {
                t.isRelative = isRelative;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started && t.sequenceParent == null)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Append(t);
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t.DoKill(complete);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.DoPlay();
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.DoPause();
            return t;
        }
    }

    /// <summary>Transform and component shortcuts; each tween's target is the component it moves.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored by every move shortcut in this stub, unlike DOTween, which rounds
        /// the tweened values to whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, 0, endValue, duration);
        }

        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, 1, endValue, duration);
        }

        public static TweenerCore<float> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, 2, endValue, duration);
        }

        /// <summary>Tweens one axis of the world position; the others stay as they are.</summary>
        static TweenerCore<float> Axis(Transform target, int axis, float endValue, float duration)
        {
            return DOTween.To(() => target.position[axis], x =>
            {
                var p = target.position;
                p[axis] = x;
                target.position = p;
            }, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        /// <summary>
        /// Tweens the Euler angles: Fast takes the shortest way on each axis, FastBeyond360 goes to the angles as
        /// given.
        /// </summary>
        static TweenerCore<Vector3> Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            var t = DOTween.To(() => local ? target.localEulerAngles : target.eulerAngles, v =>
            {
                if (local)
                {
                    target.localRotation = Quaternion.Euler(v);
                }
                else
                {
                    target.rotation = Quaternion.Euler(v);
                }
            }, endValue, duration).SetTarget(target);
            // WorldAxisAdd and LocalAxisAdd fall through here like FastBeyond360, so endValue is
            // reached as absolute Euler angles, unlike DOTween, which adds endValue as a rotation
            // on top of the current one.
            t.prepare = (start, end) =>
            {
                if (mode == RotateMode.Fast)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        end[i] = start[i] + Mathf.DeltaAngle(start[i], end[i]);
                    }
                }
                return end;
            };
            return t;
        }

        /// <summary>start + strength * sin(vibrato * pi * t), fading out with t; back at the start when done.</summary>
        public static TweenerCore<Vector3> DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // randomness is ignored here, unlike DOTween, which uses it to vary the direction of
            // each shake at random.
            var t = target.DOLocalRotate(Vector3.zero, duration, RotateMode.FastBeyond360);
            t.easeType = Ease.Linear;
            t.custom = (start, e) => start + strength * (Mathf.Sin(e * Mathf.Max(1, vibrato) * Mathf.PI) * (fadeOut ? 1f - e : 1f));
            return t;
        }

        /// <summary>Moves by byValue, adding each step's change, so several of these on one transform add up.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            var done = Vector3.zero;
            return DOTween.To(() => done, v =>
            {
                target.localPosition += v - done;
                done = v;
            }, byValue, duration).SetTarget(target);
        }

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    /// <summary>UI shortcuts (Graphic covers Image and the TextMeshPro texts).</summary>
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color> DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }
    }
}
