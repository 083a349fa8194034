// Stand-in for DOTween Pro's DOTweenAnimation (DG.Tweening): a component that builds its configured tween on its
// own object in Awake (target: its GameObject) and plays it on its own or when told. Only the uniform Scale
// animation, the one the scenes configure, is built.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>None (the default) builds nothing.</summary>
    public enum DOTweenAnimationType { None, Scale }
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
        public bool autoPlay = true;
        public float endValueFloat;
        public bool optionalBool0;       // Scale: uniform (endValueFloat)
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
            if (created)
            {
                return;
            }
            created = true;
            if (animationType != DOTweenAnimationType.Scale || !optionalBool0)
            {
                return;
            }
            tween = transform.DOScale(endValueFloat, duration).SetEase(easeType).SetTarget(gameObject).SetDelay(delay)
                .SetLoops(loops, loopType).OnKill(() => tween = null);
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
