/*
 * Runs a pop animation on a market item image. StartAnimation resets its counters and stops any
 * running tween. After a 1.3-second delay it scales up to 1.08 over 0.15 seconds, then sets
 * hasRotateAnimStarted. StopAnimation ends the tween and resets the pose.
 */
using GarnoNo;
using UnityEngine;
using DG.Tweening;

public class MarketBallItemImageController : RGMonoBehaviour
{
    private bool hasRotateAnimStarted = false;

    [SerializeField] private float speed = 2f;
    [SerializeField] private float angle = 10f;
    [SerializeField] private float repeatLimit = 4f;

    private float t = 0.5f;
    private int way = 1;
    private int repeatCount;
    private Tween currentTween;

    public void StartAnimation()
    {
        t = 0.5f;
        repeatCount = 0;
        
        StopAnimation();
        
        currentTween = transform.DOScale(1.08f, 0.15f)
            .SetDelay(1.3f)
            .SetEase(Ease.OutQuad)
            .OnComplete(OnScaleUpAnimComplete)
            .Play();
    }

    private void OnScaleUpAnimComplete()
    {
        hasRotateAnimStarted = true;
    }

    private void OnScaleDownAnimComplete()
    {
        StartAnimation();
    }

    public void StopAnimation()
    {
        // Only live tweens are killed.
        if (currentTween != null && currentTween.active)
        {
            currentTween.Kill();
            currentTween = null;
        }

        // The reset runs even without a live tween, so calling StopAnimation always restores
        // default rotation and unit scale.
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
