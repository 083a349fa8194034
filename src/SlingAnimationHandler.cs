/*
 * Drives the sling's look from a rotation and a pull amount t. UpdateLine rotates the sling,
 * reshapes the aim blob and places the player ball at the blob's bottom. It also sets a shake
 * strength that Update applies to the blob every frame. ResetSling springs the sling back to rest
 * with an elastic ease, and any new non-reset UpdateLine cancels that spring.
 */
using GarnoNo;
using UnityEngine;

public class SlingAnimationHandler : MonoBehaviour
{
    [SerializeField] private AimBlobHandler blob;
    [SerializeField] private float maxShakeStrength = 1f;

    private float lastT;
    private float lastRotation;
    private float shakeT;
    private Vector3 basePosition;
    private Coroutine prevRoutine;

    public CircleCollider2D PlayerBall { get; set; }

    private void OnValidate()
    {
    }

    private void Start()
    {
        basePosition = blob.transform.localPosition;
    }
    
    private void Update()
    {
        blob.transform.localPosition = basePosition + Random.insideUnitCircle.xy0() * maxShakeStrength * shakeT;
    }
    
    public void UpdateLine(float rotation, float t, bool isReset = false) {
        if (!isReset)
        {
            StopReset();
        }

        // Shake starts only past 75% pull: t = 0.875 gives 0.5, any t of 0.75 or less gives 0, and
        // t = 1 gives the full maxShakeStrength.
        shakeT = Mathf.InverseLerp(.75f, 1, t);

        lastT = t;
        lastRotation = rotation;

        blob.UpdateBlob(t);

        if (PlayerBall != null)
        {
            float length = -blob.BottomLength;
            Vector3 targetPos = basePosition + blob.transform.up * length;
            PlayerBall.transform.localPosition = targetPos;
        }

        transform.rotation = Quaternion.Euler(0, 0, rotation);
    }

    public void ResetSling()
    {
        StopReset();

        prevRoutine = StartCoroutine(ResetSlingRoutine());
    }

    private void StopReset()
    {
        if (prevRoutine != null)
            StopCoroutine(prevRoutine);
    }

    System.Collections.IEnumerator ResetSlingRoutine()
    {
        float timer = 0;
        float animTime = .5f;

        float rot = lastRotation.ToAngle180();

        float prevT = lastT;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;

            float t = timer / animTime;

            float easeT = EaseFunctionHelper.EaseOutElastic(0, 1, t);

            float targetRot = Mathf.LerpAngle(rot, 0, easeT);
            // Unclamped so that the elastic overshoot can carry t past 0, giving a brief
            // counter-stretch.
            float targetT = Mathf.LerpUnclamped(prevT, 0, easeT);

            UpdateLine(targetRot, targetT, true);

            yield return null;
        }

        // The final call snaps exactly to rest, because the last frame's t may stop short of 1.
        UpdateLine(0, 0, true);
    }
}
