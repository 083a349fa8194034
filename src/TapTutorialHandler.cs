/*
 * Controls one tap hint whose sprite and text start transparent. Appear tilts the sprite randomly
 * and fades both to opaque over the given duration. When the sprite fade completes it calls
 * Disappear, which waits 0.1 s and fades both out over the same duration. One cycle therefore
 * lasts about twice the duration plus 0.1 s.
 */
using DG.Tweening;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TapTutorialHandler : RGMonoBehaviour
{
    [SerializeField]
    private SpriteRenderer tapSpriteRenderer;
    [SerializeField]
    private TextMeshPro tapText;

    private float fadeDuration;
    private float disappearDelay = 0.1f;

    private void Start() 
    {
        tapSpriteRenderer.color = tapSpriteRenderer.color.ChangeAlpha(0);
        tapText.color = tapText.color.ChangeAlpha(0);
    }

    public void Appear(float duration)
    {
        // The int overload excludes the maximum, so the tilt is -45 to 44 degrees.
        var rotZ = Random.Range(-45, 45);
        tapSpriteRenderer.transform.localEulerAngles = new Vector3(0, 0, rotZ);
        // Stored so that Disappear fades out over the same duration.
        fadeDuration = duration;

        DOTween.ToAlpha(() => tapSpriteRenderer.color, x => tapSpriteRenderer.color = x, 1, fadeDuration)
            .OnComplete(Disappear).Play();

        DOTween.ToAlpha(() => tapText.color, x => tapText.color = x, 1, fadeDuration)
            .Play();
    }

    public void Disappear()
    {
        DOTween.ToAlpha(() => tapSpriteRenderer.color, x => tapSpriteRenderer.color = x, 0, fadeDuration)
            .SetDelay(disappearDelay).Play();

        DOTween.ToAlpha(() => tapText.color, x => tapText.color = x, 0, fadeDuration)
            .SetDelay(disappearDelay).Play();
    }
}
