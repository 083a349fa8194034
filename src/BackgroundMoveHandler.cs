/*
 * Scrolls the boss material's texture sideways and eases the scroll speed between values. On a
 * boss level, movement starts either on game start or on the boss-level event. It starts fast,
 * because speedModifier begins at 5, and one second later eases down to 1. Level completion eases
 * it up to fastModifier. On other levels the material is made fully transparent instead.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

public class BackgroundMoveHandler : RGMonoBehaviour
{
    [SerializeField] private Material bossMaterial;
    [SerializeField] private float moveSpeed = 1f;
    [SerializeField] private float fastModifier = 5f;

    private bool isMoving;
    private float speedModifier = 5f;
    private float moveOffset;
    private float initialPos;

    private Coroutine prevRoutine;

    private void Start()
    {
        GameManager.Instance.OnGameStarted += OnGameStarted;
        GameManager.Instance.OnBossLevelStarted += OnBossLevelStarted;
        GameManager.Instance.OnLevelComplete += SpeedUp;

        if (!LevelManager.Instance.IsBossLevel)
            bossMaterial.SetColor("_Color", Color.white.ChangeAlpha(0f));
        else
            bossMaterial.SetColor("_Color", LevelColorManager.Instance.GetBossStarColor());
    }

    private void OnGameStarted()
    {
        if (LevelManager.Instance.IsBossLevel)
        {
            isMoving = true;
            Invoke("SlowDown", 1f);
        }

        // Unsubscribing here makes this handler run only once.
        GameManager.Instance.OnGameStarted -= OnGameStarted;
    }

    private void OnBossLevelStarted()
    {
        isMoving = true;
        Invoke("SlowDown", 1f);

        GameManager.Instance.OnBossLevelStarted -= OnBossLevelStarted;
    }

    private void Update()
    {
        if (isMoving)
        {
            moveOffset += TimeManager.DeltaTime * moveSpeed * speedModifier;
            // Wrapping keeps the offset in [0,1). For example, 0.98 plus a 0.05 step becomes 0.03,
            // so the texture loops and the value never grows.
            moveOffset = Mathf.Repeat(moveOffset, 1f);
            bossMaterial.SetTextureOffset("_MainTex", Vector3.right * moveOffset);
        }
    }

    private void SpeedUp(bool val = false)
    {
        ChangeSpeedModifier(fastModifier);
    }

    private void SlowDown()
    {
        ChangeSpeedModifier(1f);
    }

    private void ChangeSpeedModifier(float val)
    {
        // Unity cannot start a coroutine on an inactive object, so speed changes are skipped then.
        if (!gameObject.activeInHierarchy)
            return;

        // Only one ease runs at a time. The new ease starts from whatever value the stopped one
        // reached.
        if (prevRoutine != null)
            StopCoroutine(prevRoutine);

        prevRoutine = StartCoroutine(SpeedModifierChangeRoutine(val));
    }

    private IEnumerator SpeedModifierChangeRoutine(float to)
    {
        var from = speedModifier;
        var timer = 0f;
        var animTime = 1f;
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            var t = timer / animTime;
            var easeT = EaseFunctionHelper.EaseInOutSine(0f, 1f, t);
            speedModifier = Mathf.Lerp(from, to, easeT);
            yield return null;
        }

        // The timer can overshoot animTime on the last frame, so the target value is set exactly
        // here.
        speedModifier = to;

        prevRoutine = null;
    }
}
