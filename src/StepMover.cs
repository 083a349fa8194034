/*
 * Moves its transform around a six-step path, looping forever, with a DOTween sequence of
 * relative, linear moves. Each move waits stepDelay and then lasts stepDuration.
 */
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
        Tweener moveXPositive = transform.DOMoveX(moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);
        Tweener moveXNegative = transform.DOMoveX(-moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);

        Tweener moveYPositive = transform.DOMoveY(moveByY, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);
        Tweener moveYNegative = transform.DOMoveY(-moveByY, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear);

        DG.Tweening.Sequence sequence = DOTween.Sequence();

        // The steps are +X, +Y, -X, +X, -Y, -X, which sum to zero, so each loop ends where it
        // began. With both distances 1 starting from (0,0), the stops are (1,0), (1,1), (0,1),
        // (1,1), (1,0), (0,0).
        sequence.Append(moveXPositive)
            .Append(moveYPositive)

            .Append(moveXNegative)
            .Append(transform.DOMoveX(moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear))

            .Append(moveYNegative)
            .Append(transform.DOMoveX(-moveByX, stepDuration).SetRelative().SetDelay(stepDelay).SetEase(Ease.Linear))

            .SetLoops(-1).Play();
    }
}
