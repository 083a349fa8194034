/*
 * Pops a pooled "+score" label at a point. The label scales to 1 with an overshoot over 0.25
 * seconds while rising a random 0.5 to 1.5 units, then shrinks to zero and deactivates.
 */
using DG.Tweening;
using UnityEngine;
using GarnoNo;
using TMPro;

public class HitRubyText : PoolableObject
{
    [SerializeField] private TextMeshPro scoreText;
    
    public static void RubyTextAt(Vector3 pos, int score)
    {
        HitRubyText hitRubyText = ObjectPooler.Instance.GetPooledObject<HitRubyText>(string.Empty);
        hitRubyText.scoreText.text = $"+{score}";
        hitRubyText.transform.position = pos;
        hitRubyText.Initialize();
    }

    void Initialize()
    {
        transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack).OnComplete(OnScaleInComplete).Play();
        // SetRelative makes the random value an upward offset from the current height, not an
        // absolute Y.
        transform.DOMoveY(Random.Range(0.5f, 1.5f), 0.5f).SetEase(Ease.OutSine).SetRelative().Play();
    }

    void OnScaleInComplete()
    {
        transform.DOScale(0f, 0.25f).SetEase(Ease.InBack).OnComplete(Deactivate).Play();
    }

    public override void CleanUp()
    {
    }

    public override void Init()
    {
    }
}
