/*
 * Shows a pooled "+score" label under a given transform that pops in, rises and shrinks away, then
 * deactivates itself.
 */
using DG.Tweening;
using GarnoNo;
using TMPro;
using UnityEngine;

public class ExtraBallBonus : PoolableObject
{

    [SerializeField]
    private TextMeshProUGUI scoreText;


    public static void ScoreTextAt(Transform parent, int score)
    {
        ExtraBallBonus bonus = ObjectPooler.Instance.GetPooledObject<ExtraBallBonus>();
        bonus.transform.SetParent(parent, false);
        bonus.transform.localPosition = Vector3.zero;
        bonus.transform.localScale = Vector3.zero;
        bonus.scoreText.text = $"+{score}";
        bonus.Initialize();
    }

    void Initialize()
    {
        // The scale-in (0.25 s) and the 2-unit relative rise (0.5 s) run together. The shrink
        // starts when the scale-in ends, so both finish at 0.5 s.
        transform.DOScale(1, 0.25f).SetEase(Ease.OutBack).OnComplete(OnScaleInComplete).Play();
        transform.DOMoveY(2, 0.5f).SetEase(Ease.OutSine).SetRelative().Play();
    }

    void OnScaleInComplete()
    {
        transform.DOScale(0, 0.25f).SetEase(Ease.InSine).OnComplete(Deactivate);
    }

    public override void CleanUp()
    {
        // Moves the label back under the pooler instead of leaving it under the parent it was
        // shown in.
        transform.SetParent(ObjectPooler.Instance.transform, false);
    }

    public override void Init()
    {

    }
}
