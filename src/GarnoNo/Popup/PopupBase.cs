using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace GarnoNo.Popup
{
    /// <summary>
    /// A popup made by PopupManager. Show scales it in; Close raises OnClose and destroys it, after
    /// the given delay.
    /// </summary>
    public class PopupBase : RGMonoBehaviour
    {
        /// <summary>
        /// Raised with this popup when it closes.
        /// </summary>
        public event Action<PopupBase> OnClose;

        private bool isClosing;

        public virtual void Show(float animationDuration = 0.25f)
        {
            if (animationDuration <= 0)
            {
                transform.localScale = Vector3.one;
                return;
            }

            transform.localScale = Vector3.one * 0.5f;
            transform.DOScale(1f, animationDuration).SetEase(Ease.OutBack);
        }

        public virtual void Close(float delay = 0)
        {
            if (isClosing) return;

            isClosing = true;
            StartCoroutine(CloseRoutine(delay));
        }

        private IEnumerator CloseRoutine(float delay)
        {
            if (delay > 0) yield return new WaitForSeconds(delay);

            OnClose?.Invoke(this);
            Destroy(gameObject);
        }
    }
}
