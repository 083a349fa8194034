// Stand-in for DOTween Pro's DOTweenAnimation (DG.Tweening): a component that builds its configured tween on its
// own object in Awake (target: its GameObject) and plays it on its own or when told.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType
    {
        None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, Text, PunchPosition, PunchRotation, PunchScale,
        ShakePosition, ShakeRotation, ShakeScale
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public LoopType loopType;
        public int loops = 1;
        public string id = "";
        public bool isRelative;
        public bool isIndependentUpdate;
        public bool autoKill = true;
        public bool autoPlay = true;
        public bool isActive = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;
        public bool optionalBool0;       // Scale: uniform (endValueFloat); shakes: fade out
        public int optionalInt0 = 10;    // punches and shakes: vibrato (punches and shakes alike oscillate and settle back)
        [NonSerialized] public Tween tween;
        [NonSerialized] private bool created;

        private void Awake()
        {
            CreateTween();
        }

        private void OnDestroy()
        {
            if (tween != null && tween.active)
            {
                tween.Kill();
            }
            tween = null;
        }

        /// <summary>Builds the tween once (paused unless autoPlay); types it cannot do build nothing.</summary>
        public void CreateTween()
        {
            if (created || !isActive)
            {
                return;
            }
            created = true;
            var tf = transform;
            var graphic = GetComponent<Graphic>();
            var sprite = GetComponent<SpriteRenderer>();
            var group = GetComponent<CanvasGroup>();
            bool fadeOut = animationType <= DOTweenAnimationType.PunchScale || optionalBool0;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    tween = tf.DOMove(endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalMove:
                    tween = tf.DOLocalMove(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Rotate:
                    tween = tf.DORotate(endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalRotate:
                    tween = tf.DOLocalRotate(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Scale:
                    tween = tf.DOScale(optionalBool0 ? new Vector3(endValueFloat, endValueFloat, endValueFloat) : endValueV3, duration);
                    break;
                case DOTweenAnimationType.Color:
                    tween = graphic != null ? graphic.DOColor(endValueColor, duration) : sprite != null ? sprite.DOColor(endValueColor, duration) : null;
                    break;
                case DOTweenAnimationType.Fade:
                    tween = graphic != null ? graphic.DOFade(endValueFloat, duration) : sprite != null ? sprite.DOFade(endValueFloat, duration)
                        : group != null ? group.DOFade(endValueFloat, duration) : null;
                    break;
                case DOTweenAnimationType.PunchPosition:
                case DOTweenAnimationType.ShakePosition:
                    tween = ShortcutExtensions.Oscillate(tf.DOLocalMove(Vector3.zero, duration), endValueV3, optionalInt0, fadeOut);
                    break;
                case DOTweenAnimationType.PunchRotation:
                case DOTweenAnimationType.ShakeRotation:
                    tween = ShortcutExtensions.Oscillate(tf.DOLocalRotate(Vector3.zero, duration, RotateMode.FastBeyond360), endValueV3, optionalInt0, fadeOut);
                    break;
                case DOTweenAnimationType.PunchScale:
                case DOTweenAnimationType.ShakeScale:
                    tween = ShortcutExtensions.Oscillate(tf.DOScale(Vector3.zero, duration), endValueV3, optionalInt0, fadeOut);
                    break;
            }
            if (tween == null)
            {
                return;
            }
            tween.SetEase(easeType).SetRelative(isRelative).SetTarget(gameObject).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill)
                .SetUpdate(isIndependentUpdate).OnKill(() => tween = null);
            if (!string.IsNullOrEmpty(id))
            {
                tween.SetId(id);
            }
            if (!autoPlay)
            {
                tween.Pause();
            }
        }

        public void DOPlay()
        {
            CreateTween();
            DOTween.Play(gameObject);
        }

        public void DORestart()
        {
            CreateTween();
            DOTween.Restart(gameObject);
        }

        public void DOPause()
        {
            DOTween.Pause(gameObject);
        }

        public void DOKill()
        {
            DOTween.Kill(gameObject);
            tween = null;
        }
    }
}
