/*
 * Sets up a loaded level by coloring normal targets and subscribing to their hit and drop events.
 * It reports target and ball counts to GameManager, then grows all targets and obstacles from zero
 * scale outward from their shared center. During play, TargetHit counts hit events down to the
 * final one, and TargetDrop counts drops down to level completion and removes each dropped target
 * from Targets. A polling coroutine destroys the remaining normal targets and thrown balls once
 * everything stays stuck across two checks taken 0.25 s apart.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Handles the selected level to set it up.
/// </summary>
public class LevelHandler : MonoSingleton<LevelHandler>
{
    #region Private Variables

    /// <summary>
    /// Passed to GameManager.LevelLoaded together with the starting ball count.
    /// </summary>
    [SerializeField] private int minBallToCompleteLevel;

    /// <summary>
    /// The ball count.
    /// </summary>
    [SerializeField]
    private int ballCount = 5;

    [SerializeField] private GameObject bossShine;

    #endregion

    #region Public Variables

    /// <summary>
    /// Filled in the inspector; TargetDrop removes entries as targets drop, so this list shrinks
    /// during play.
    /// </summary>
    public List<TargetHandler> Targets;
    public List<ObstacleHandler> Obstacles;

    #endregion

    /// <summary>
    /// Stays at the starting count of Normal targets, while TargetsLeft falls on each drop and
    /// TargetsLeftUnhit on each hit event.
    /// </summary>
    public int TargetCount { get; private set; }
    public int TargetsLeft { get; private set; }

    public int TargetsLeftUnhit { get; private set; }

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        foreach (TargetHandler target in Targets)
        {
            if (target.Type == ObjectTargetType.Normal)
            {
                target.SetColor();
            }

            target.OnTargetHit += TargetHit;
            target.OnTargetDrop += TargetDrop;
        }

        // Only Normal targets are counted, matching the type checks in TargetHit and TargetDrop.
        TargetCount = TargetsLeft = TargetsLeftUnhit =
            Targets.Count(p => p.Type == ObjectTargetType.Normal);

        GameManager.Instance.TargetsLeftChanged(TargetsLeft);

        // Extra balls are added once and reset to zero so they are not granted again.
        if (UserDataManager.Instance.ExtraBalls != 0)
        {
            ballCount += UserDataManager.Instance.ExtraBalls;
            UserDataManager.Instance.ExtraBalls = 0;
        }

        // An override replaces the total, including any extra balls just added.
        int ballToStart =
            UserDataManager.Instance.IsBallAmountOverride ? UserDataManager.Instance.BallAmountOverride : ballCount;
        GameManager.Instance.LevelLoaded(ballToStart, Targets.Count, minBallToCompleteLevel);
        StartCoroutine(TargetsAutoShatterCheck());
        StartCoroutine(LevelAppearRoutine());

        // On the first load of a boss level, the shine is hidden and shown only when GameManager
        // raises its boss-started event.
        if (LoadingManager.Instance.IsFirstLoad && LevelManager.Instance.IsBossLevel)
        {
            bossShine.SetActive(false);
            GameManager.Instance.OnBossLevelStarted += ShowBossShine;
        }

        // Everything is set to zero scale here; LevelAppearRoutine scales it back up to
        // InitialScale over later frames.
        foreach (TargetHandler target in Targets)
        {
            target.transform.localScale = Vector3.zero;
        }

        foreach (ObstacleHandler obstacle in Obstacles)
        {
            obstacle.transform.localScale = Vector3.zero;
        }
    }

    private void Update()
    {
        // Pressing F calls Intervened on every remaining target.
        if (Input.GetKeyDown(KeyCode.F))
        {
            HitEverything();
        }
    }

    public void ShowBossShine()
    {
        bossShine.GetComponent<BossShine>().Shine();
        // Unsubscribes after one call, so the shine plays once.
        GameManager.Instance.OnBossLevelStarted -= ShowBossShine;
    }

    public IEnumerator LevelAppearRoutine()
    {
        float timer = 0;
        float animTime = .5f;
        float delayTime = .25f;

        Vector3 centerPoint = FindCenterPoint();
        float maxDistance = FindMaxDistance(centerPoint);

        // On a boss level that is not the first load, waits 1.25 s before LevelReady and the
        // animation.
        if (LevelManager.Instance.IsBossLevel &&
            !LoadingManager.Instance.IsFirstLoad)
        {
            yield return new WaitForSeconds(1.25f);
        }

        GameManager.Instance.LevelReady();

        // Runs for animTime plus the largest delay, 0.75 s, so the farthest object, with delay
        // 0.25 s, also reaches progress 1.
        while (timer < animTime + delayTime)
        {
            timer += TimeManager.DeltaTime;

            foreach (TargetHandler target in Targets)
            {
                // Gives 0 at the center and 1 at the farthest object; when maxDistance is 0, Unity
                // returns 0, so every delay is 0.
                float normalized = Mathf.InverseLerp(0, maxDistance,
                    Vector3.Distance(target.transform.position,
                        centerPoint));

                // Example: an object halfway to the farthest one gets delay 0.125 s; at timer
                // 0.375 it is at progress = 0.5.
                float delay = Mathf.Lerp(0, delayTime, normalized);
                float timeStep = timer - delay;
                float progress = Mathf.Clamp01(timeStep / animTime);
                float easedProgress = EaseFunctionHelper.EaseOutBack(0, 1, progress);

                // LerpUnclamped follows eased values outside the 0–1 range instead of cutting them
                // off.
                target.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, target.InitialScale, easedProgress);
            }

            foreach (ObstacleHandler obstacle in Obstacles)
            {
                float normalized = Mathf.InverseLerp(0, maxDistance,
                    Vector3.Distance(obstacle.transform.position,
                        centerPoint));
                // Obstacles use the same distance-based delay as targets, measured from the same
                // center.
                float delay = Mathf.Lerp(0, delayTime, normalized);
                float timeStep = timer - delay;
                float progress = Mathf.Clamp01(timeStep / animTime);
                float easedProgress = EaseFunctionHelper.EaseOutBack(0, 1, progress);

                obstacle.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, obstacle.InitialScale, easedProgress);
            }

            yield return null;
        }


        // Snaps each target to its exact final scale once the animation time has passed.
        foreach (TargetHandler target in Targets)
        {
            target.transform.localScale = target.InitialScale;
        }

        foreach (ObstacleHandler obstacle in Obstacles)
        {
            // Obstacles are restored through RevertBack rather than a direct scale write.
            obstacle.RevertBack();
        }
    }

    private Vector3 FindCenterPoint()
    {
        Vector3 res = Vector3.zero;
        foreach (TargetHandler target in Targets)
        {
            res += target.transform.position;
        }

        foreach (ObstacleHandler obstacle in Obstacles)
        {
            res += obstacle.transform.position;
        }

        // A plain average of all positions; for example, targets at (0,0) and (2,0) with no
        // obstacles give (1,0).
        return res / (Obstacles.Count + Targets.Count);
    }


    /// <summary>
    /// Scatters all blocks when player fails.
    /// </summary>
    private void ScatterAllBlocksOutside()
    {
        foreach (TargetHandler target in Targets)
        {
            if (target != null)
            {
                // A random unit direction is flipped into the upper half and pushed 10 units out;
                // for example, (0.6,-0.8) becomes (6,8,0).
                Vector3 direction = Random.insideUnitCircle.normalized;
                direction.y = Mathf.Abs(direction.y);
                direction *= 10;
                target.transform.position = direction;
                target.ModifiedPos = direction;
            }
        }

        foreach (ObstacleHandler obstacle in Obstacles)
        {
            if (obstacle != null)
            {
                Vector3 direction = Random.insideUnitCircle.normalized;
                direction.y = Mathf.Abs(direction.y);
                direction *= 10;
                obstacle.transform.position = direction;
                obstacle.ModifiedPos = direction;
            }
        }
    }

    private float FindMaxDistance(Vector3 center)
    {
        float res = 0;
        // Guards Max, which throws on an empty sequence; with no objects the result stays 0.
        if (Targets.Count > 0)
        {
            res = Targets.Max(o => Vector3.Distance(o.transform.position, center));
        }

        if (Obstacles.Count > 0)
        {
            res = Mathf.Max(res, Obstacles.Max(o => Vector3.Distance(o.transform.position, center)));
        }

        return res;
    }

    private void TargetHit(TargetHandler target)
    {
        if (target.Type == ObjectTargetType.Normal)
        {
            // Once this reaches zero or below, GameManager is told the final target was hit.
            TargetsLeftUnhit -= 1;

            if (TargetsLeftUnhit <= 0)
            {
                GameManager.Instance.FinalTargetHit();
            }
        }
    }

    private void TargetDrop(TargetHandler target)
    {
        // Every dropped target, of any type, adds auto-mode power unless auto mode is running.
        if (!GameManager.Instance.IsAutoModeActive)
        {
            UserDataManager.Instance.AutoModePower += 1;
        }

        if (target.Type == ObjectTargetType.Normal)
        {
            TargetsLeft -= 1;
            GameManager.Instance.TargetHit(target);
            GameManager.Instance.TargetsLeftChanged(TargetsLeft);

            // Completion is reported before TargetShatter is called for the same target.
            if (TargetsLeft <= 0)
            {
                GameManager.Instance.LevelCompleted();
            }

            GameManager.Instance.TargetShatter(target);
        }

        // Every dropped target is removed here, whatever its type.
        Targets.Remove(target);
    }

    public IEnumerator GameOverCheckRoutine()
    {
        // Waits in 0.25 s steps until every non-null target reports IsSleeping; it only delays the
        // caller.
        while (Targets.Any(o => o != null && !o.IsSleeping))
        {
            yield return new WaitForSeconds(.25f);
        }
    }

    public IEnumerator TargetsAutoShatterCheck()
    {
        while (true)
        {
            // Checked twice, 0.25 s apart, so a momentary stuck state does not trigger
            // destruction.
            if (IsEverythingStuck)
            {
                yield return new WaitForSeconds(.25f);

                if (IsEverythingStuck)
                {
                    // Walking from the end keeps the remaining indices valid if entries are
                    // removed during the loop.
                    for (int i = Targets.Count - 1; i >= 0; i--)
                    {
                        TargetHandler target = Targets[i];

                        // Missing entries and Glass targets are left alone.
                        if (target == null || target.Type == ObjectTargetType.Glass)
                        {
                            continue;
                        }

                        target.GetComponent<AutoDestroyer>().DestroyThis();
                    }

                    for (int i = GameManager.Instance.SpawnedBalls.Count - 1; i >= 0; i--)
                    {
                        PlayerHandler player = GameManager.Instance.SpawnedBalls[i];
                        // Only active, thrown balls are destroyed.
                        if (player == null || !player.gameObject.activeInHierarchy || !player.IsThrown)
                        {
                            continue;
                        }

                        player.GetComponent<AutoDestroyer>().DestroyThis();
                    }

                    // Stops after one cleanup, so this coroutine never checks again.
                    yield break;
                }
            }

            yield return new WaitForSeconds(.25f);
        }
        // ReSharper disable once IteratorNeverReturns
    }

    private bool IsEverythingStuck
    {
        get
        {
            // True when every non-null Normal target is awake and stuck; a sleeping target counts
            // as not stuck, and with no Normal targets left this is true.
            bool allTargetsStuck = !Targets.Any(o => o != null && o.Type == ObjectTargetType.Normal
                                                               && (o.IsSleeping == true || o.IsStuck == false));
            // True when every non-null thrown ball is stuck, or when none are thrown.
            bool allBallsStuck =
                !GameManager.Instance.SpawnedBalls.Any(o => o != null && o.IsThrown && o.IsStuck == false);

            return allTargetsStuck && allBallsStuck;
        }
    }

    public void DisableEverything()
    {
        // Only deactivates objects; Targets and Obstacles keep their entries.
        foreach (TargetHandler target in Targets)
        {
            target.gameObject.SetActive(false);
        }

        foreach (ObstacleHandler obstacle in Obstacles)
        {
            obstacle.gameObject.SetActive(false);
        }
    }

    public void HitEverything()
    {
        // Iterates a copy, so Targets can change while Intervened runs without breaking the loop.
        foreach (TargetHandler target in Targets.ToList())
        {
            target.Intervened();
        }
    }
}
