using UnityEngine;
using DG.Tweening;
using GarnoNo;

public class StepMover : MonoBehaviour
{
    [SerializeField]
    private float moveByX;
    [SerializeField]
    private float moveByY;
    
    [SerializeField]
    private float stepDuration;

    [SerializeField]
    private float stepDelay;

    private void Start()
    {
        // All steps are relative, so each loop starts from wherever the previous one ended.
        Tweener _1TweenMoveXPositive = transform.DOMoveX(moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);
        Tweener _1TweenMoveXNegative = transform.DOMoveX(-moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);

        Tweener _2TweenMoveYPositive = transform.DOMoveY(moveByY, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);
        Tweener _2TweenMoveYNegative = transform.DOMoveY(-moveByY, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);

        DG.Tweening.Sequence _sequence = DOTween.Sequence();

        // The steps are X+, Y+, X-, X+, Y-, X-, giving a net X of zero and a net Y of zero per
        // loop, so the path never drifts. Each step waits stepDelay before moving.
        _sequence.Append(_1TweenMoveXPositive)
            .Append(_2TweenMoveYPositive)

            .Append(_1TweenMoveXNegative)
            .Append(transform.DOMoveX(moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear))

            .Append(_2TweenMoveYNegative)
            .Append(transform.DOMoveX(-moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear))

            .SetLoops(-1).Play();
    }
}
