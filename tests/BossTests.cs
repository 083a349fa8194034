/*
 * Drives the game frame by frame through its boss levels, the pinata bonus round and the auto-fire
 * mode, then checks the screens, counts, currency and timings that result. Each test starts a run
 * with Play.Start, often with saved values such as CurrentLevel or AutoModePower. It seeds
 * UnityEngine.Random with 3 so that runs repeat, then feeds clicks, taps, drags and waits to
 * Play.Run or steps frames through Until. Until returns the unscaled seconds it took, so the same
 * call both waits and measures the delay under test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.RemoteConfig;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class BossTests
{
    /// <summary>
    /// Takes the first TMP_Text whose object has this name; when there is none, First throws, and
    /// the test fails with that exception rather than with an assertion.
    /// </summary>
    static string Text(string name) => Object.FindObjectsOfType<TMP_Text>().First(t => t.name == name).text;

    /// <summary>
    /// Counts only components whose objects are active in the hierarchy, so objects switched off,
    /// or under a switched-off parent, are left out.
    /// </summary>
    static int Active<T>() where T : Component => Object.FindObjectsOfType<T>().Count(o => o.gameObject.activeInHierarchy);

    /// <summary>Steps frames until the condition holds (at most max seconds); returns the time it took.</summary>
    static float Until(Func<bool> condition, float max = 10)
    {
        // Time is read unscaled, so a changed time scale stretches neither the limit nor the
        // result; when the condition already holds, no frame is stepped and 0 is returned.
        var start = Time.unscaledTime;
        while (!condition())
        {
            // The check runs before each step, so on a timeout the message carries the
            // Program.Show() text of the scene as it stood at that moment.
            Assert.True(Time.unscaledTime - start < max, "timed out:\n" + Program.Show());
            Host.Step();
        }
        return Time.unscaledTime - start;
    }

    /// <summary>Plays level 5 (the first boss) with the remote config's pinata gameplay, clears it with one straight shot.</summary>
    static float ClearBossLevel(int pinataGameplay)
    {
        // CurrentLevel holds the level number minus one, as the level test below shows, so 4
        // starts level 5.
        Play.Start(("CurrentLevel", 4));
        // Only pinata_gameplay differs between callers: the pinata test below runs 1 as ball mode
        // and 2 as tap mode.
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object> { ["ads_interval"] = 25, ["max_games_between_ads"] = 3,
            ["pinata_gameplay"] = pinataGameplay, ["max_seconds_for_first_ad"] = 10 });
        UnityEngine.Random.InitState(3);
        Play.Click("PlayButton");
        // A drag from the middle of the 1080-pixel-wide screen, straight up 700 pixels, is the
        // single shot meant to clear the boss level.
        Play.Run("wait 2", "drag 540 900 540 200");
        Until(() => GameManager.Instance.CurrentState == GameStates.PinataWait);
        // Timed from the PinataWait state to the first PinataManager, so callers can check the
        // pause before the bonus round.
        var wait = Until(() => Object.FindObjectOfType<PinataManager>() != null);
        Until(() => GameManager.Instance.CurrentState == GameStates.Pinata);
        return wait;
    }

    /// <summary>
    /// The implicit conversion to Vector2 drops z, the distance in front of the camera, leaving the
    /// screen pixels that a tap needs.
    /// </summary>
    static Vector2 PinataOnScreen() => Camera.main.WorldToScreenPoint(Object.FindObjectOfType<PinataCollisionHandler>().transform.position);

    [Fact]
    public void PinataBurstsIntoGemsAndTheBonusScreenDoublesThem()
    {
        var wait = ClearBossLevel(1);
        Assert.InRange(wait, 1.45f, 1.6f);
        Assert.Equal("BONUS LEVEL!", Text("BossLevelText"));
        Assert.Null(Object.FindObjectOfType<LevelHandler>());
        var balls = Text("BallsLeftText");
        var hits = 0;
        // Counts hits through the event; the balls-left text is saved first to show that shots at
        // the pinata cost no balls.
        Object.FindObjectOfType<PinataHandler>().OnPinataHit += () => hits++;
        var collider = Object.FindObjectOfType<PinataCollisionHandler>().GetComponent<Collider2D>();
        // Takes at most eight shots and stops once the pinata's collider is off; each shot waits
        // until the collider goes off or no active ball is in flight, so the next drag never
        // starts mid-throw.
        for (var shot = 0; shot < 8 && collider.enabled; shot++)
        {
            Play.Run("drag 540 900 540 200");
            Until(() => !collider.enabled || !GameManager.Instance.SpawnedBalls.Any(b => b.gameObject.activeInHierarchy && b.IsThrown));
        }
        Assert.Equal(4, hits);
        Assert.Equal(balls, Text("BallsLeftText"));
        // Timed from the end of the shot loop, that is, from the hit that switched the collider
        // off.
        Assert.InRange(Until(() => Active<PinataRuby>() > 0), 1.8f, 2.1f);
        Assert.Equal(50, Active<PinataRuby>());
        Until(() => Play.Shows("BonusNextButton"));
        // All 50 rubies are collected before the currency is read, and that gives 50, so each ruby
        // here adds one.
        Until(() => Active<PinataRuby>() == 0);
        Assert.Equal(50, UserDataManager.Instance.Currency);
        Assert.Equal("50", Text("BonusRubyText"));
        Assert.Equal("+50", Text("CollectDoubleText"));

        // Doubling adds the same 50 again, for 100, and the button must then be hidden.
        Play.Click("CollectDoubleButton");
        Play.Run("wait 1");
        Assert.Equal(100, UserDataManager.Instance.Currency);
        Assert.False(Play.Shows("CollectDoubleButton"));
        Play.Click("BonusNextButton");
        Play.Run("wait 3");
        // Next leads to level 6, an ordinary level, and leaves the currency at 100.
        Assert.Equal("6", Text("CurrentLevelText"));
        Assert.False(LevelManager.Instance.IsBossLevel);
        Assert.Equal(100, UserDataManager.Instance.Currency);
        Play.NoErrors();
    }

    [Fact]
    public void AutoModeFiresTheGunAlongTheTouchThenSwapsBack()
    {
        Play.Start();
        UnityEngine.Random.InitState(3);
        Play.Click("PlayButton");
        Play.Run("wait 2");
        Assert.False(Play.Shows("AutoModeButton"));
        // Clicking VideoFillButton is what brings up the auto-mode button in its place.
        Play.Click("VideoFillButton");
        Play.Run("wait 1");
        Assert.True(Play.Shows("AutoModeButton"));
        Assert.False(Play.Shows("VideoFillButton"));
        var group = Program.Find("AutoModeGroup").transform;
        var scale = group.localScale.x;
        Play.Run("wait 0.1");
        // The group's x scale must change within 0.1 s, which shows that it is animating once it
        // appears.
        Assert.NotEqual(scale, group.localScale.x);

        var game = GameManager.Instance;
        var powers = new List<int>();
        // Records the power left after each change, so the test can later check that it only
        // falls.
        game.OnAutoModePowerChange += () => powers.Add(UserDataManager.Instance.AutoModePower);
        Play.Click("AutoModeButton");
        Play.Run("wait 1");
        Assert.True(Play.Shows("MachineGun"));
        Assert.False(Play.Shows("Sling"));
        // Switching to the gun alone must not change the power.
        Assert.Empty(powers);

        Play.Run("tap 0 1200", "wait 0.25");
        var ball = Object.FindObjectsOfType<PlayerHandler>().Single(b => b.gameObject.activeInHierarchy && b.IsThrown);
        Assert.Null(ball.transform.parent);
        var velocity = ball.GetComponent<Rigidbody2D>().velocity;
        // Unit vectors with a dot product of at least 0.99 point within about 8 degrees of each
        // other; the upper bound of 1.001 allows for rounding just above 1.
        Assert.InRange(Vector2.Dot(velocity.normalized, new Vector2(-1, 0.5f).normalized), 0.99f, 1.001f);
        // Measured from 0.25 s after the tap, not from the click.
        var run = Until(() => !game.IsAutoModeActive);
        var settings = SettingsManager.Settings;
        Assert.InRange(run, settings.AutoModeTime, settings.AutoModeTime + 1);
        Assert.Equal(settings.AutoModeBallCount + 1, powers.Count);
        // Sorting by descending power and comparing the result with the recorded list proves that
        // the power never rose during the run; equal values keep their order, so repeats still
        // pass.
        Assert.Equal(powers.OrderByDescending(p => p), powers);
        Assert.Equal(0, UserDataManager.Instance.AutoModePower);
        Assert.True(Play.Shows("Sling"));
        Assert.False(Play.Shows("MachineGun"));
        Play.Run("wait 0.6");
        // Within 0.6 s of the sling's return, the video button is back in place of the auto-mode
        // button.
        Assert.True(Play.Shows("VideoFillButton"));
        Assert.False(Play.Shows("AutoModeButton"));

        // A fade-in that cuts a fade-out short leaves the tip able to fade out again.
        var tip = (DragTutorialHandler)Kit.Get(Object.FindObjectOfType<InGameUIHandler>(), "autoModeTutorial");
        tip.FadeIn();
        tip.FadeOut();
        tip.FadeIn();
        Play.Run("wait 0.6");
        tip.FadeOut();
        Play.Run("wait 0.6");
        // Checks activeSelf, so the tip itself, not just a parent, must have been switched off by
        // the last fade-out.
        Assert.False(tip.gameObject.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void EveryFifthLevelIsABossWithThePaletteOfItsDarkness()
    {
        Play.Start();
        // LevelIndex counts levels of one kind from zero. Level 6 is the fifth ordinary level (1
        // to 4, then 6), so its index is 4, and level 10 is the second boss, so 1. SegmentIndex is
        // (level - 1) mod 5, so segment 4 is always the boss.
        foreach (var (level, isBoss, index, segment) in new[] { (4, false, 3, 3), (5, true, 0, 4), (6, false, 4, 0), (10, true, 1, 4) })
        {
            // Stored as the level minus one, before the new LevelManager is added; the test
            // expects the manager to pick up this value.
            PlayerPrefs.SetInt("CurrentLevel", level - 1);
            var manager = new GameObject("LevelManager").AddComponent<LevelManager>();
            Assert.Equal((isBoss, index, segment), (manager.IsBossLevel, manager.LevelIndex, manager.SegmentIndex));
            // Destroyed so that each pass through the loop checks a single manager.
            Object.Destroy(manager.gameObject);
        }

        // 9 starts level 10, the second boss.
        Play.Start(("CurrentLevel", 9));
        UnityEngine.Random.InitState(3);
        Play.Click("PlayButton");
        Play.Run("wait 2");
        Assert.NotNull(Object.FindObjectOfType<LevelHandler>());
        Assert.Equal("BossLevel", LevelHandler.Instance.name);
        Assert.True(Play.Shows("BossLevelText"));
        Assert.False(Play.Shows("LevelDots"));
        // The shine stays hidden until the first tap.
        Assert.False(Play.Shows("BossShine"));
        var bossText = Program.Find("BossLevelText").GetComponent<TextMeshProUGUI>();
        var bossField = Program.Find("BossLevelField");
        Play.Run("wait 0.3");
        bossField.SetActive(false);
        Play.Run("wait 0.3");
        // Even after its field has been switched off for 0.3 s, the boss text must end at full
        // alpha.
        Assert.Equal(1f, bossText.color.a);
        bossField.SetActive(true);
        Play.Run("tap 540 900");
        Assert.True(Play.Shows("BossShine"));
        var palettes = LevelColorManager.Instance.ColorDetails.ColorPalette.List;
        // Single requires exactly one dark palette, and the boss level must show that palette's
        // background colour.
        Assert.Equal(palettes.Single(p => p.isDark).BackgroundColor, LevelColorManager.Instance.GetBackgroundColor());
        var boss = (Material)Kit.Get(Program.Find("BossBackground").GetComponent<BackgroundMoveHandler>(), "bossMaterial");
        var offset = boss.GetTextureOffset("_MainTex");
        Play.Run("wait 0.5");
        // The boss background material's _MainTex offset must move within 0.5 s.
        Assert.NotEqual(offset, boss.GetTextureOffset("_MainTex"));
        Play.Run("wait 1.6");
        // By 2.1 s after the tap, the shine has gone again.
        Assert.False(Play.Shows("BossShine"));
        Play.NoErrors();
    }

    [Fact]
    public void PinataTakesFiveHitsByTapOnlyWhenRemoteConfigSaysTwo()
    {
        // Ball mode: a tap on the pinata does nothing.
        ClearBossLevel(1);
        Play.Run("wait 2");
        var hits = 0;
        Object.FindObjectOfType<PinataHandler>().OnPinataHit += () => hits++;
        var at = PinataOnScreen();
        Play.Run($"tap {at.x} {at.y}", "wait 0.5");
        // Unlike tap mode, ball mode must ignore a tap on the pinata, and the launcher must stay.
        Assert.Equal(0, hits);
        Assert.True(Play.Shows("Sling"));

        // Tap mode: the launcher goes away; each tap sheds a brick per spawn point and shows more cracks; the fifth bursts it.
        ClearBossLevel(2);
        Play.Run("wait 1");
        Assert.False(Play.Shows("Sling"));
        var pinata = Object.FindObjectOfType<PinataHandler>();
        var cracks = (Material)Kit.Get(pinata, "cracksMaterial");
        // The cracks cutoff starts at 1 and must fall strictly with each tap.
        Assert.Equal(1f, cracks.GetFloat("_Cutoff"));
        var cutoff = 1f;
        for (var tap = 1; tap <= 4; tap++)
        {
            at = PinataOnScreen();
            // Records the bricks that were active before the tap; afterwards only bricks not among
            // them are counted, so a reused brick that was inactive before still counts as new.
            var bricks = Object.FindObjectsOfType<PinataBrick>().Where(b => b.gameObject.activeInHierarchy).ToList();
            Play.Run($"tap {at.x} {at.y}");
            Assert.Equal(5, Object.FindObjectsOfType<PinataBrick>().Count(b => b.gameObject.activeInHierarchy && !bricks.Contains(b)));
            Assert.True(cracks.GetFloat("_Cutoff") < cutoff, $"tap {tap}");
            cutoff = cracks.GetFloat("_Cutoff");
            // Leaves 1.5 s between taps.
            Play.Run("wait 1.5");
        }
        Assert.False(Play.Shows("TapTutorials"));
        at = PinataOnScreen();
        Play.Run($"tap {at.x} {at.y}");
        // The fifth tap sets the cutoff to 0.05 (compared to three decimal places) and switches
        // the collider off; the rubies follow 1.8 to 2.1 s later.
        Assert.Equal(0.05f, cracks.GetFloat("_Cutoff"), 3);
        Assert.False(Object.FindObjectOfType<PinataCollisionHandler>().GetComponent<Collider2D>().enabled);
        Assert.Equal(0, Active<PinataRuby>());
        Assert.InRange(Until(() => Active<PinataRuby>() > 0), 1.8f, 2.1f);
        Assert.Equal(50, Active<PinataRuby>());
        Play.NoErrors();
    }

    [Fact]
    public void GaugeFillsOneTenthPerDroppedTargetAndTheGunStopsOnTheFinalTarget()
    {
        Play.Start(("AutoModePower", 4));
        UnityEngine.Random.InitState(3);
        Play.Click("PlayButton");
        Play.Run("wait 2");
        var gauge = Program.Find("AutoModeIndicator").GetComponent<Image>();
        // A power of 4 shows as 0.4, a tenth per point.
        Assert.Equal(0.4f, gauge.fillAmount, 3);
        var targets = LevelHandler.Instance.Targets.Count;
        Play.Run("drag 540 900 600 200", "wait 1");
        var dropped = targets - LevelHandler.Instance.Targets.Count;
        // At most 5 targets dropped keeps the power at 9 or below, so the gauge is not full and
        // the auto-mode button stays hidden; for example, 3 dropped gives 7 and 0.7.
        Assert.InRange(dropped, 1, 5);
        Assert.Equal(4 + dropped, UserDataManager.Instance.AutoModePower);
        Assert.Equal((4 + dropped) / 10f, gauge.fillAmount, 3);
        Assert.False(Play.Shows("AutoModeButton"));

        // A full gauge (over the maximum, as after a video) is ready on load; the gun stops once the final target is hit.
        Play.Start(("AutoModePower", 11));
        UnityEngine.Random.InitState(3);
        Play.Click("PlayButton");
        Play.Run("wait 2");
        Assert.True(Play.Shows("AutoModeButton"));
        // A power of 11 still shows a fill of exactly 1, so the gauge is capped when full.
        Assert.Equal(1f, Program.Find("AutoModeIndicator").GetComponent<Image>().fillAmount);
        var shots = 0;
        var game = GameManager.Instance;
        // Each power change counts as one shot fired.
        game.OnAutoModePowerChange += () => shots++;
        var final = 0f;
        // Saves the time of the final hit, so each drop can be timed from it.
        game.OnFinalTargetHit += () => final = Time.time;
        var drops = new List<Vector2>(); // (seconds after the final hit, height) of each unbreakable's end
        foreach (var target in LevelHandler.Instance.Targets.OfType<UnbreakableTarget>())
        {
            // Records each unbreakable's drop as a Vector2: x is the seconds since the final hit,
            // y the height where it ended.
            target.OnTargetDrop += t => drops.Add(new Vector2(Time.time - final, t.transform.position.y));
        }
        Play.Click("AutoModeButton");
        Play.Run("wait 1", "tap 505 1200", "wait 0.9", "tap 575 1200"); // at the left unbreakables, then the right one
        Until(() => !game.IsAutoModeActive);
        Assert.True(game.IsFinalTargetHit);
        Assert.InRange(shots, 6, 9); // stopped short of the 10 balls
        Assert.Equal(0, UserDataManager.Instance.AutoModePower);

        // The final hit cuts the flung unbreakables' 5-second watch to 1-2 s: they end in the air; the first freed
        // one has fallen to the floor by then.
        Until(() => drops.Count == 3);
        // A height below -7 is taken as the floor. Drops that end between -7 and 0 fall under
        // neither check.
        Assert.Equal(1, drops.Count(d => d.y < -7));
        Assert.All(drops.Where(d => d.y > 0), d => Assert.True(d.x >= 1 && d.x <= 2.05f, d.ToString()));
        Play.NoErrors();
    }
}
