using DG.Tweening;
using UnityEngine;


public class DragTutorialHandler : MonoBehaviour
{
    private CanvasGroup _cg;

    private CanvasGroup cg => _cg ?? (_cg = GetComponent<CanvasGroup>());

    /// <summary>
    /// Holds the current tween to make sure that there is only one at any given point.
    /// </summary>
    private Tween currentTween;
    private bool fading;

    public void FadeIn()
    {
        fading = false;
        gameObject.SetActive(true);
        Appear();
    }

    public void FadeOut()
    {
        // Repeated calls during a fade-out are ignored until it completes.
        if (fading) return;
        fading = true;
        Disappear();
    }
    private void StopCurrentTween()
    {
        // Only one tween drives the alpha; a running one is killed before a new fade starts.
        if (currentTween != null && currentTween.active)
        {
            currentTween.Kill();
            currentTween = null;
        }
    }

    private void Appear()
    {
        StopCurrentTween();
        currentTween = DOTween.To(OnTutorialFadeUpdate, 0f, 1f, 0.5f).SetEase(Ease.InOutSine).Play();
    }

    private void OnTutorialFadeUpdate(float val)
    {
        cg.alpha = val;
    }
    private void Disappear()
    {
        StopCurrentTween();
        currentTween = DOTween.To(OnTutorialFadeUpdate, 1f, 0f, 0.5f).SetEase(Ease.InOutSine).OnComplete(OnTutorialFadeOutComplete).Play();
    }

    /// <summary>
    /// Clears the flag, as a FadeIn does when it kills a running fade-out.
    /// </summary>
    private void OnTutorialFadeOutComplete()
    {
        gameObject.SetActive(false);
        fading = false;
    }
}
