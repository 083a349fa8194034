using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades one screen's CanvasGroup in and out and calls the screen's BaseUIHandler hooks. A screen
/// is active only while shown: Appear switches it on, a finished Disappear switches it off (which
/// also stops its coroutines).
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class MenuFadeHandler : MonoBehaviour
{
    public UIHandlerType Type;

    [SerializeField]
    private float fadeDuration = 0.25f;

    private CanvasGroup _canvasGroup;
    private BaseUIHandler _uiHandler;
    /// <summary>
    /// The running fade, targeting the CanvasGroup so it dies with the screen.
    /// </summary>
    private Tween currentTween;

    private CanvasGroup canvasGroup => _canvasGroup != null ? _canvasGroup : (_canvasGroup = GetComponent<CanvasGroup>());
    private BaseUIHandler uiHandler => _uiHandler != null ? _uiHandler : (_uiHandler = GetComponent<BaseUIHandler>());

    /// <summary>
    /// Shows the screen at once and fades it in after delay; returns the fade time (delay not
    /// included).
    /// </summary>
    public float Appear(float delay)
    {
        KillTween();
        gameObject.SetActive(true);
        canvasGroup.alpha = 0;
        if (uiHandler != null) uiHandler.AppearStarted();

        currentTween = canvasGroup.DOFade(1f, fadeDuration)
            .SetDelay(delay)
            .OnComplete(() =>
            {
                if (uiHandler != null) uiHandler.AppearCompleted();
            });
        return fadeDuration;
    }

    /// <summary>
    /// Fades the screen out and then switches it off; returns the fade time, 0 when instant.
    /// </summary>
    public float Disappear(bool instant = false)
    {
        KillTween();
        if (uiHandler != null) uiHandler.DisappearStarted();

        if (instant)
        {
            Hide();
            return 0;
        }

        currentTween = canvasGroup.DOFade(0f, fadeDuration)
            .OnComplete(Hide);
        return fadeDuration;
    }

    private void Hide()
    {
        canvasGroup.alpha = 0;
        if (uiHandler != null) uiHandler.DisappearCompleted();
        gameObject.SetActive(false);
    }

    private void KillTween()
    {
        if (currentTween != null && currentTween.active) currentTween.Kill();
        currentTween = null;
    }
}
