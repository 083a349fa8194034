/*
 * Fades one page of the consent dialog in or out through its CanvasGroup, using a 0.1 second
 * DOTween. Input is switched off as soon as a fade-out starts and switched back on only when a
 * fade-in finishes, so the page ignores clicks during that whole time. FadeOut calls the caller's
 * callback when the fade ends, and the popup uses this to chain to the next page.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.Framework.GDPR
{
    public class CustomConsentDialogPageHandler : RGMonoBehaviour
    {
        private CanvasGroup _canvasGroup;

        CanvasGroup canvasGroup
        {
            // The CanvasGroup is fetched on first use and then cached.
            get { return _canvasGroup ?? (_canvasGroup = GetComponent<CanvasGroup>()); }
        }

        public void FadeOut(UnityAction callback)
        {
            canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
            // Alpha always tweens from 1 down to 0, whatever its current value.
            DOTween.To(OnFadeUpdate, 1, 0, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                OnFadeOutComplete(callback);
            });
        }

        public void FadeIn()
        {
            // Input is switched back on only in the completion handler, after alpha reaches 1.
            DOTween.To(OnFadeUpdate, 0, 1, 0.1f).SetEase(Ease.OutSine).OnComplete(OnFadeInComplete);
        }

        void OnFadeUpdate(float val)
        {
            canvasGroup.alpha = val;
        }

        void OnFadeOutComplete(UnityAction callback)
        {
            if (callback != null)
                callback();
        }

        void OnFadeInComplete()
        {
            canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
        }
    }
}
