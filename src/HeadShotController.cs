/*
 * Shows a "PERFECT PLAY!" or "BULLSEYE!" banner. Start records the banner's position, hides it,
 * and assigns its two show methods to GameManager's OnHeadShot and OnBullsEye. Each show zooms the
 * banner from 5x scale to normal while fading it in over 0.25 seconds. When the zoom finishes, it
 * triggers a heavy haptic and a camera shake, and after 1.6 seconds the banner slides 10 units
 * left.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Haptic;

public class HeadShotController : RGMonoBehaviour
{
    [SerializeField] TextMeshProUGUI text;

    // Each banner starts where the first began, since the slide-out leaves it off screen.
    Vector3 startPosition;

    void Start()
    {
        startPosition = rectTransform.position;
        transform.localScale = Vector3.zero;
        gameObject.SetActive(false);
        GameManager.Instance.OnHeadShot = ShowPerfectPlay;
        GameManager.Instance.OnBullsEye = ShowBullsEye;
    }

    public void ShowPerfectPlay()
    {
        text.text = "PERFECT PLAY!";
        rectTransform.position = startPosition;
        
        transform.localScale = Vector3.one * 5f;
        text.color = text.color.ChangeAlpha(0);
        gameObject.SetActive(true);
        text.DOFade(1, 0.25f);
        transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InSine).OnComplete(OnTweenComplete);
        rectTransform.DOMove(Vector3.left * 10f, 0.25f).SetDelay(1.6f).SetEase(Ease.InBack).SetRelative();
    }

    void ShowBullsEye()
    {
        text.text = "BULLSEYE!";
        // Alpha starts at 0 so that DOFade fades the green text in. ShowPerfectPlay keeps the
        // existing colour and only zeroes its alpha.
        text.color = new Color32(94,255,40,0);
        rectTransform.position = startPosition;

        transform.localScale = Vector3.one * 5f;
        gameObject.SetActive(true);
        text.DOFade(1, 0.25f);
        transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InSine).OnComplete(OnTweenComplete);
        rectTransform.DOMove(Vector3.left * 10f, 0.25f).SetDelay(1.6f).SetEase(Ease.InBack).SetRelative();
    }

    void OnTweenComplete()
    {
        RubyHapticManager.Haptic(HapticTypes.HeavyImpact);
        GameManager.Instance.OnCameraShake?.Invoke(0.2f);
    }
}
