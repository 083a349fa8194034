/*
 * While the object is enabled, the alpha of the swords image and the boss text pulses toward
 * minAlpha in endless yo-yo loops. Disabling kills those tweens and restores full opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using GarnoNo;

public class BossTextFadeAnimation : RGMonoBehaviour
{ 
    [SerializeField] private TextMeshProUGUI bossText;
    [SerializeField] private Image swords;

    [SerializeField] private float minAlpha = 0.75f;
    [SerializeField] private float duration = 0.5f;

    private void OnEnable()
    {
        // SetTarget ties each tween to its graphic, so DOKill in OnDisable can find and stop it.
        DOTween.ToAlpha(() => swords.color, x => swords.color = x, minAlpha, duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetTarget(swords);
        DOTween.ToAlpha(() => bossText.color, x => bossText.color = x, minAlpha, duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetTarget(bossText);
    }

    private void OnDisable()
    {
        swords.DOKill();
        bossText.DOKill();

        swords.color = swords.color.ChangeAlpha(1f);
        bossText.color = bossText.color.ChangeAlpha(1f);
    }
}
