using System;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    static BallFactory Launcher => UnityEngine.Object.FindObjectOfType<BallFactory>();

    static Vector2 Velocity(PlayerHandler ball) => ball.GetComponent<Rigidbody2D>().velocity;

    static string Text(string name) => Program.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>The level scenes now loaded.</summary>
    static string[] LevelScenes => Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)
        .Where(n => n.Contains("Level")).ToArray();

    /// <summary>Runs the loop until done holds, at most max seconds.</summary>
    static void Until(Func<bool> done, float max = 15)
    {
        for (var t = 0f; !done() && t < max; t += Host.FrameTime)
        {
            Host.Step();
        }
        Assert.True(done(), Program.Show());
    }

    static bool Ready() => LevelHandler.Instance != null && Launcher != null && Launcher.CurrentState == BallState.Ready;

    /// <summary>A fresh app on these prefs, Play pressed, until the level's first ball is ready.</summary>
    static void StartLevel(params (string, object)[] prefs)
    {
        Play.Start(prefs);
        UnityEngine.Random.InitState(1); // the freed unbreakables' end times
        Play.Click("PlayButton");
        Until(Ready);
    }

    /// <summary>The author's straight-up pull, until every normal target has dropped.</summary>
    static void ClearLevel()
    {
        Play.Run("drag 540 1200 540 600");
        Until(() => LevelHandler.Instance.TargetsLeft == 0);
        Host.Step(); // a banner fades in from the next frame
    }

    [Fact]
    public void PlayingALevelReachesTheCompletedScreenAndNextLoadsTheFollowingLevel()
    {
        Play.Start(("ReviewManager.PlayCount", 4));
        UnityEngine.Random.InitState(1);
        Play.Click("PlayButton");
        Until(() => LevelHandler.Instance != null);
        Host.Step();
        var level = LevelHandler.Instance;
        Assert.Equal(new[] { "Level1" }, LevelScenes);
        Assert.All(level.Targets, t => Assert.True(t.transform.localScale.x < 0.5f));
        Until(Ready);
        Play.Run("wait 1");
        Assert.All(level.Targets, t => Assert.Equal(1f, t.transform.localScale.x));
        Assert.Equal((8, 3), (level.Targets.Count, level.TargetCount)); // only the three unbreakables count, not the glass pieces
        Assert.Equal("x5", Text("BallsLeftText"));

        var ball = GameManager.Instance.SpawnedBalls[0];
        var camera = Camera.main.transform;
        var rest = camera.position;
        var shakes = new List<float>();
        GameManager.Instance.OnCameraShake += shakes.Add;
        var fill = Program.Find("ProgressBarFill").GetComponent<Image>();
        Play.Run("drag 540 1200 540 600");
        Assert.Equal(new Vector2(0, 15), Velocity(ball));
        Assert.Equal("x4", Text("BallsLeftText"));
        var combo = 0;
        var shaken = false;
        Until(() =>
        {
            combo = Math.Max(combo, ComboManager.Instance.comboCounter);
            shaken |= camera.position != rest;
            return level.TargetsLeft == 0;
        });
        Assert.True(GameManager.Instance.IsFinalTargetHit); // the TNT's blast frees all three unbreakables
        Assert.Equal((3, true), (combo, shaken)); // the three drops make a combo of 3, the minimum for a shake
        Assert.Equal(new[] { 0.5f, 0.15f }, shakes); // the TNT's blast, then the combo's shake
        Assert.Equal(1f, fill.fillAmount, 3);
        Assert.Equal("30", Text("ScoreText")); // 3 targets x (level 0 + 1) x 10
        Host.Step();
        Assert.Equal("BULLSEYE!", Text("PerfectPlayText"));
        var moving = GameObject.Find("MovingObstacle").transform;
        var at = moving.position;

        Until(() => Play.Shows("NextButton"));
        Assert.NotEqual(at, moving.position);
        // The one-shot effects have stopped and are back in the pool, which hands them out again.
        var shatters = UnityEngine.Object.FindObjectsOfType<GlassShatterParticle>(true);
        Assert.True(shatters.Length > 0 && shatters.All(e => !e.gameObject.activeSelf));
        GlassShatterParticle.ShatterParticleAt(Vector3.zero);
        Assert.Equal(shatters.Length, UnityEngine.Object.FindObjectsOfType<GlassShatterParticle>(true).Length);
        Assert.Equal("NEW BEST !", Text("ScoreLabel"));
        Assert.Equal("430", Text("CompletedScoreText")); // + 4 balls left x 100
        Assert.Equal("LEVEL 1", Text("CompletedLevelText"));
        var data = UserDataManager.Instance;
        Assert.Equal((1, 430f, 430f), (data.CurrentLevel, data.LastScore, data.HighScore));
        var log = Play.Log.ToString();
        Assert.Contains("[Device] Social.ReportScore level 2", log);
        Assert.Contains("[Device] RequestStoreReview", log); // the 5th play

        Play.Run("wait 3"); // past the first ad's 10 seconds
        Play.Click("NextButton");
        Until(() => Ready() && LevelScenes.SequenceEqual(new[] { "Level2" }));
        Assert.Contains("[MoPub] ShowInterstitialAd", Play.Log.ToString());
        Assert.Equal("430", Text("ScoreText"));
        Play.NoErrors();
    }

    [Fact]
    public void AFreedUnbreakableThatReachesTheFloorDropsOnce()
    {
        // With this seed a freed unbreakable reaches the bottom wall in the frame one of its watchers ends.
        Play.Start();
        UnityEngine.Random.InitState(34);
        Play.Click("PlayButton");
        Play.Run("wait 3", "drag 540 1200 540 600", "wait 6");
        Assert.Single(Play.Log.ToString().Split('\n'), l => l.Contains("NewProgressionEvent Complete"));
        Assert.Equal((1, 430f), (UserDataManager.Instance.CurrentLevel, UserDataManager.Instance.LastScore));
        Play.NoErrors();
    }

    [Fact]
    public void SavedLevelPicksTheSceneAndEveryFifthIsABossLevel()
    {
        foreach (var (saved, scene, boss) in new[] { (3, "Level4", false), (4, "BossLevel1", true), (9, "BossLevel1", true) })
        {
            Play.Start(("CurrentLevel", saved));
            Play.Click("PlayButton");
            Until(() => LevelHandler.Instance != null);
            Assert.Equal(new[] { scene }, LevelScenes);
            Assert.Equal(boss, LevelManager.Instance.IsBossLevel);
        }
        Assert.Equal(1, LevelManager.Instance.LevelIndex); // the second boss level wraps to the only one

        // Past the authored levels (level 6 is the 5th normal one), a repeatable level comes again.
        Play.Start(("CurrentLevel", 5));
        Play.Click("PlayButton");
        Until(() => LevelHandler.Instance != null);
        Assert.Equal(4, LevelManager.Instance.LevelIndex);
        Assert.False(LevelManager.Instance.IsBossLevel);
        Assert.Contains(LevelScenes.Single(), new[] { "Level1", "Level2", "Level3", "Level4" });
        Play.NoErrors();
    }

    [Fact]
    public void TargetPointsGrowWithTheLevelAndLeftoverBallsCountTenfold()
    {
        StartLevel(("CurrentLevel", 1), ("LastScore", "100"), ("HighScore", "5000"));
        Assert.Equal("100", Text("ScoreText")); // carried from the last levels
        ClearLevel();
        Assert.Equal("140", Text("ScoreText")); // + 2 targets x (1 + 1) x 10
        Until(() => Play.Shows("NextButton"));
        Assert.Equal("SCORE", Text("ScoreLabel"));
        Assert.Equal("940", Text("CompletedScoreText")); // + 4 balls x 200
        Assert.Equal("5000", Text("CompletedBestText"));
        Assert.Equal((2, 940f), (UserDataManager.Instance.CurrentLevel, UserDataManager.Instance.LastScore));
        Assert.DoesNotContain("RequestStoreReview", Play.Log.ToString()); // the first play

        // Before the first ad is due (10 s, 3 games), Next loads the level without one.
        Assert.True(Time.unscaledTime < 10);
        Play.Click("NextButton");
        Until(() => Ready() && LevelScenes.SequenceEqual(new[] { "Level3" }));
        Assert.DoesNotContain("ShowInterstitialAd", Play.Log.ToString());
        Assert.Equal("940", Text("ScoreText"));
        Play.NoErrors();
    }

    [Fact]
    public void BallsUsedDecidePerfectPlayOrNoBanner()
    {
        // Level1 asks for 2 balls at least: a wasted throw and the clearing one make Perfect Play.
        foreach (var (wasted, banner, score) in new[] { (1, "PERFECT PLAY!", "330"), (2, null, "230") })
        {
            StartLevel();
            for (var i = 0; i < wasted; i++)
            {
                Play.Run("drag 540 1200 540 1080"); // 3 units a second: falls back down
                Until(Ready);
            }
            ClearLevel();
            Assert.Equal(banner, Play.Shows("PerfectPlayText") ? Text("PerfectPlayText") : null);
            Until(() => Play.Shows("NextButton"));
            Assert.Equal(score, Text("CompletedScoreText")); // 30 + balls left x 100
        }
        Play.NoErrors();
    }

    [Fact]
    public void AHitKnocksAnUnbreakableLooseByTheMassRatio()
    {
        var speeds = new List<float>();
        foreach (var mass in new[] { 1f, 2f })
        {
            StartLevel();
            GameManager.Instance.SpawnedBalls[0].GetComponent<Rigidbody2D>().mass = mass;
            var bodies = UnityEngine.Object.FindObjectsOfType<UnbreakableTarget>().Select(t => t.GetComponent<Rigidbody2D>()).ToList();
            Play.Run("drag 540 1200 460 600");
            Until(() => bodies.Any(b => b.bodyType == RigidbodyType2D.Dynamic));
            Host.Step();
            speeds.Add(bodies.First(b => b.bodyType == RigidbodyType2D.Dynamic).velocity.x);
        }
        Assert.InRange(speeds[1] / speeds[0], 1.9f, 2.1f); // twice the ball's mass against the same target: twice the push
        Play.NoErrors();
    }

    [Fact]
    public void PullShorterThanTheCancelDistanceFiresNothing()
    {
        StartLevel();
        var ball = GameManager.Instance.SpawnedBalls[0];
        Play.Run("drag 540 1200 540 1150", "drag 540 1200 540 1120"); // 1.25 and 2 units: not past 2
        Assert.Equal(BallState.Ready, Launcher.CurrentState);
        Assert.Single(GameManager.Instance.SpawnedBalls);
        Assert.Equal(Vector2.zero, Velocity(ball));
        Assert.Equal("x5", Text("BallsLeftText"));

        // Held down and right: the sling turns and stretches, the aim line rises to the left.
        Host.SetPointer(new Vector2(540, 1200), true);
        Host.Step();
        Host.SetPointer(new Vector2(740, 900), true);
        Host.Step();
        Assert.Equal(33.69f, GameObject.Find("Sling").transform.eulerAngles.z, 1);
        Assert.True(GameObject.Find("BlobLine").transform.localScale.y > 0.9f);
        var dots = GameObject.Find("AimLine").GetComponentsInChildren<SpriteRenderer>().Select(d => d.transform.position).ToList();
        Assert.True(dots.Count > 3);
        Assert.All(dots.Zip(dots.Skip(1)), p => Assert.True(p.Second.x < p.First.x && p.Second.y > p.First.y));
        Host.SetPointer(new Vector2(740, 900), false);
        Host.Step();
        Assert.Equal(new Vector2(-5, 7.5f), Velocity(ball)); // 200 x 300 pixels at 40 a unit
        Assert.Equal("x4", Text("BallsLeftText"));

        Until(Ready);
        ball = GameManager.Instance.SpawnedBalls.Last();
        Play.Run("drag 540 1200 1040 450"); // 25 units: capped at the top speed 15
        Assert.Equal(15f, Velocity(ball).magnitude, 3);
        Assert.Equal(-500f / 750f, Velocity(ball).x / Velocity(ball).y, 3);
        Play.NoErrors();
    }
}
