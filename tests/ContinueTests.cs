using System;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ContinueTests
{
    static UserDataManager Data => UserDataManager.Instance;

    static string Text(string name) => Program.Find(name).GetComponent<TMP_Text>().text;

    static int Count(string text) => Play.Log.ToString().Split(text).Length - 1;

    /// <summary>The ad network has no rewarded video loaded (its stand-in otherwise always fills).</summary>
    static void NoVideoLoaded() => typeof(MoPub).Assembly.GetType("Sdk.SdkLoop").GetMethod("Set")
        .Invoke(null, new object[] { "MoPub.rewarded rewarded-test", false });

    /// <summary>From the menu into level 1.</summary>
    static void Enter()
    {
        Play.Click("PlayButton");
        Play.Run("wait 3");
    }

    /// <summary>A shot that knocks one unbreakable of level 1 loose (10 points once it has fallen, ~3.5 s).</summary>
    const string Hit = "drag 540 1200 460 600";

    /// <summary>Fires a shot (a drag) and waits for the next ball to be ready.</summary>
    static void Fire(string shot) => Play.Run(shot, "wait 0.4");

    /// <summary>Fires n balls sideways, missing every target of level 1.</summary>
    static void Miss(int n)
    {
        for (var i = 0; i < n; i++)
        {
            Fire("drag 540 1200 900 1000");
        }
    }

    /// <summary>Runs the loop until the named object is on screen (or the text shows), at most 10 s.</summary>
    static void WaitFor(string name) => WaitFor(() => Play.Shows(name) || Program.Show().Contains(name), name);

    static void WaitFor(Func<bool> done, string what)
    {
        for (var i = 0; i < 100 && !done(); i++)
        {
            Play.Run("wait 0.1");
        }
        Assert.True(done(), what + " never came:\n" + Program.Show());
    }

    /// <summary>The level of that number has started, all its balls left.</summary>
    static bool InLevel(int number) => Program.Find("CurrentLevelText")?.GetComponent<TMP_Text>().text == number.ToString()
        && Program.Find("BallsLeftText")?.GetComponent<TMP_Text>().text == "x5";

    /// <summary>Wastes the last n balls and waits for the continue screen or game over.</summary>
    static void RunOut(int n, string next = "Continue")
    {
        Miss(n);
        WaitFor(next);
    }

    [Fact]
    public void ContinueWithAHeart()
    {
        Play.Start(("HeartCount", 2));
        Enter();
        RunOut(5);
        Assert.True(Play.Shows("UseHeartButton"));
        Assert.False(Play.Shows("WatchAdButton"));
        // Late in the countdown: it must not run out while the screen fades away.
        WaitFor(() => Program.Find("CountdownFill").GetComponent<Image>().fillAmount < 0.04f, "the countdown's end");
        Play.Click("UseHeartButton");
        Play.Run("wait 1");
        Assert.Equal(1, Data.HeartCount);
        Assert.False(Play.Shows("Continue"));
        Assert.False(Play.Shows("GameOverText"));
        Assert.Equal("x3", Text("BallsLeftText"));
        Fire(Hit);
        Play.Run("wait 3.6");
        Assert.Equal("x2", Text("BallsLeftText"));
        Assert.Equal("10", Text("ScoreText"));
        Play.NoErrors();
    }

    [Fact]
    public void GameOver()
    {
        Play.Start();
        Enter();
        RunOut(5);
        Assert.True(Play.Shows("WatchAdButton"));
        Play.Run("wait 4.5");
        Assert.False(Play.Shows("GameOverText"));
        WaitFor("GameOverText");
        Assert.Contains("NewProgressionEvent Fail Level1_0", Play.Log.ToString());
        Play.Click("ReplayButton");
        WaitFor(() => InLevel(1), "level 1");
        Assert.Equal("x5", Text("BallsLeftText"));
        Assert.Equal("1", Text("CurrentLevelText"));
        Play.NoErrors();
    }

    [Fact]
    public void SkipLevel()
    {
        Play.Start(("LastScore", "300"));
        Enter();
        Fire(Hit);
        Play.Run("wait 3.6");
        Assert.Equal("310", Text("ScoreText"));
        Play.Click("SkipButton");
        WaitFor(() => InLevel(2), "level 2");
        Assert.Equal(1, Count("ShowRewardedVideo"));
        Assert.Equal(1, Data.CurrentLevel);
        Assert.Equal(310, Data.LastScore);
        Assert.Equal("2", Text("CurrentLevelText"));
        Assert.Equal("310", Text("ScoreText"));
        Assert.Equal("x5", Text("BallsLeftText"));
        Play.NoErrors();
    }

    [Fact]
    public void ContinueOnlyOnTheFirstFailure()
    {
        Play.Start(("HeartCount", 2));
        Enter();
        RunOut(5);
        Play.Click("UseHeartButton");
        Play.Run("wait 1");
        RunOut(3, "GameOverText");
        Assert.False(Play.Shows("Continue"));
        Assert.Equal(1, Data.HeartCount);
        Play.NoErrors();
    }

    [Fact]
    public void HeartsFirstThenVideoThenNothing()
    {
        // No heart: the video continues, with the level, the score, the countdown and a late "No thanks".
        Play.Start(("LastScore", "300"));
        Enter();
        Fire(Hit);
        RunOut(4);
        Assert.False(Play.Shows("UseHeartButton"));
        Assert.Equal("LEVEL 1", Text("ContinueLevelText"));
        Assert.Equal("310", Text("ContinueScoreText"));
        Assert.Equal("5", Text("CountdownText"));
        Assert.False(Program.Find("NoThanksButton").GetComponent<Button>().interactable);
        Play.Run("wait 2.5");
        Assert.Equal("3", Text("CountdownText"));
        Assert.True(Program.Find("NoThanksButton").GetComponent<Button>().interactable);
        Play.Click("WatchAdButton");
        Play.Run("wait 1");
        Assert.Equal(1, Count("ShowRewardedVideo"));
        Assert.False(Play.Shows("Continue"));
        Assert.Equal("x3", Text("BallsLeftText"));
        Assert.Equal("310", Text("ScoreText"));

        // A heart is spent before any video is offered, and the countdown stops with it.
        Play.Start(("HeartCount", 1));
        Enter();
        RunOut(5);
        Play.Click("UseHeartButton");
        Play.Run("wait 6");
        Assert.Equal(0, Count("ShowRewardedVideo"));
        Assert.Equal(0, Data.HeartCount);
        Assert.False(Play.Shows("GameOverText"));
        Assert.Equal("x3", Text("BallsLeftText"));

        // Neither a heart nor a loaded video: straight to game over.
        Play.Start();
        Enter();
        NoVideoLoaded();
        RunOut(5, "GameOverText");
        Assert.False(Play.Shows("Continue"));
        Play.NoErrors();
    }

    [Fact]
    public void GameOverKeepsTheBestAndClearsTheCarry()
    {
        Play.Start(("LastScore", "300"), ("HighScore", "200"));
        Enter();
        Fire(Hit);
        RunOut(4);
        Play.Run("wait 2.5");
        Play.Click("NoThanksButton");
        WaitFor("GameOverText");
        Assert.Equal(310, Data.HighScore);
        Assert.Equal(0, Data.LastScore);
        Assert.Equal("310", Text("BestScoreText"));
        Assert.Equal(1, Count("NewProgressionEvent Fail Level1_0"));

        // The replay starts from zero; a lower total leaves the best alone.
        Play.Click("ReplayButton");
        WaitFor(() => InLevel(1), "level 1");
        Assert.Equal("0", Text("ScoreText"));
        Play.Run("wait 1");
        Fire(Hit);
        RunOut(4);
        WaitFor("GameOverText");
        Assert.Equal(310, Data.HighScore);
        Play.Click("HomeButton");
        WaitFor("PlayButton");
        Assert.Equal(0, Data.CurrentLevel);
        Play.NoErrors();
    }

    [Fact]
    public void ExtraBallsAndNoAdOnceTheLevelEnded()
    {
        Play.Start();
        Enter();
        Play.Click("ExtraBallsButton");
        Play.Run("wait 1");
        Assert.Equal(1, Count("ShowRewardedVideo"));
        Assert.Equal("x7", Text("BallsLeftText"));

        // The last ball is on its way: the level has ended for both buttons.
        Miss(6);
        Play.Run("drag 540 1200 900 1000");
        Play.Click("SkipButton");
        Play.Click("ExtraBallsButton");
        Play.Run("wait 1");
        Assert.Equal(1, Count("ShowRewardedVideo"));
        Assert.Equal("x0", Text("BallsLeftText"));
        Assert.Equal(0, Data.CurrentLevel);

        // A cleared level: the same.
        Play.Start();
        Enter();
        Play.Run("drag 540 1200 540 600");
        WaitFor("BULLSEYE!");
        Play.Click("ExtraBallsButton");
        Play.Run("wait 1");
        Assert.Equal(0, Count("ShowRewardedVideo"));
        Play.NoErrors();
    }
}
