/*
 * Shapes an aiming blob from one strength value t between 0 and 1. The line renderer's width
 * profile, length and colour are blended from a small setting to a large one, and the ball holder
 * sprite is scaled by t, so at 0 it has no size. Start draws the smallest state.
 */
using System;
using UnityEngine;


public class AimBlobHandler : GarnoNo.RGMonoBehaviour
{
    [SerializeField]
    private bool IsTesting;
    [SerializeField]
    [Range(0f, 1f)]
    private float TestT;

    [SerializeField]
    private int numberOfPoints = 50;

    [SerializeField]
    private float minScale = 0.05f;

    [SerializeField]
    private float maxScale = 1.5f;

    [SerializeField]
    private SpriteRenderer ballHolderSpriteRenderer;

    [SerializeField]
    private LineRenderer line;

    [SerializeField]
    private AnimationCurve minCurve;

    [SerializeField]
    private AnimationCurve maxCurve;

    public float maxDepth = 2f;

    public float BottomLength => maxDepth * line.transform.localScale.y;

    public float LineWidth => line.endWidth;

    /// <summary>
    /// Expects maxCurve to have at least as many keys as minCurve, since it is indexed once per
    /// minCurve key. Each blended key keeps the time of its minCurve key.
    /// </summary>
    public void UpdateBlob(float t)
    {
        AnimationCurve curve = new AnimationCurve();

        for(int i=0; i<minCurve.keys.Length; i++)
        {
            Keyframe key = minCurve.keys[i];
            Keyframe minKey = minCurve[i];
            Keyframe maxKey = maxCurve[i];

            key.value = Mathf.Lerp(minKey.value, maxKey.value, t);
            key.inTangent = Mathf.Lerp(minKey.inTangent, maxKey.inTangent, t);
            key.outTangent = Mathf.Lerp(minKey.outTangent, maxKey.outTangent, t);

            curve.AddKey(key);
        }

        line.widthCurve = curve;

        // Mathf.Lerp clamps t, so t = 0.5 gives a y scale of 0.775, and with the defaults
        // BottomLength becomes 1.55.
        line.transform.localScale = new Vector3(1f, Mathf.Lerp(minScale, maxScale, t), 1f);

        Color col = Color.Lerp(LevelColorManager.Instance.GetAimBlobColor(), Color.white, t*0.3f);
        line.endColor = line.startColor = col;

        ballHolderSpriteRenderer.transform.localScale = Vector3.one * t;
    }

    private void Start()
    {
        UpdateBlob(0f);
    }
}
