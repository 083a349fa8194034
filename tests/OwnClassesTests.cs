/*
 * Drives the running game through Play and checks the game's own classes by what they do. It
 * covers saved player data across a restart, the video-fill power-up, object-pool reuse, popup
 * open and close, fade timing and hooks, interstitial pacing, premium mode, load retries, weighted
 * random picks and the store-rating request. Every test except the random-index one opens a fresh
 * app with Play.Start. Ad and analytics calls are read from the MoPub and Adjust plugins' Sent
 * lists as a count before and after an action, so earlier sends never affect an assertion. Most
 * tests end with Play.NoErrors, which fails on any exception text in the game's log.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.adjust.sdk;
using Firebase.RemoteConfig;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Popup;
using GarnoNo.Rating;
using UnityEngine;
using Xunit;

public class OwnClassesTests
{
    /// <summary>Records the hooks its MenuFadeHandler calls.</summary>
    class ProbeScreen : BaseUIHandler
    {
        /// <summary>
        /// Hooks are appended in call order, so the fade test compares whole sequences and uses
        /// Skip to ignore the hooks of earlier steps.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public override void AppearStarted() => Calls.Add("AppearStarted");
        public override void AppearCompleted() => Calls.Add("AppearCompleted");
        public override void DisappearStarted() => Calls.Add("DisappearStarted");
        public override void DisappearCompleted() => Calls.Add("DisappearCompleted");
    }

    /// <summary>
    /// Prefix match, so a logged call counts whatever arguments follow its name; callers compare
    /// against a count taken before acting, never against zero.
    /// </summary>
    static int MoPubSent(string call) => MoPub.Sent.Count(l => l.StartsWith(call));

    /// <summary>
    /// Exact match on the whole line, so a token counts only when logged as "trackEvent" followed
    /// by exactly that token.
    /// </summary>
    static int AdjustSent(string token) => Adjust.Sent.Count(l => l == "trackEvent " + token);

    /// <summary>
    /// Saves values through UserDataManager, restarts, and checks that each value is read back from
    /// PlayerPrefs by the new instance.
    /// </summary>
    [Fact]
    public void SavedDataComesBackAfterARestart()
    {
        Play.Start();
        var data = UserDataManager.Instance;
        var changes = new List<(double, bool)>();
        data.OnCurrencyUpdate += (amount, instant) => changes.Add((amount, instant));
        data.AddCurrency(100.5, true);
        // The second argument is left out here, and the event reports it as false; the balance
        // becomes 100.5 - 40 = 60.5.
        data.AddCurrency(-40);
        Assert.Equal(new[] { (100.5, true), (-40.0, false) }, changes);
        // AddNewScore returns true only for a new high: 50 beats the empty high score, a second 50
        // ties and 20 is lower (both false), and 51 beats it, leaving HighScore at 51.
        Assert.Equal(new[] { true, false, false, true }, new[] { 50, 50, 20, 51 }.Select(data.AddNewScore));

        (data.CurrentLevel, data.LastPlayedLevel, data.LastScore, data.HeartCount) = (3, 2, 12.5f, 4);
        (data.SelectedBallID, data.SelectedPatternID, data.ExtraBalls, data.AutoModePower) = (2, 1, 2, 5);
        (data.LevelOverride, data.BallAmountOverride, data.IsBallAmountOverride) = (7, 9, true);
        data.ColorOverride = new ColorPalette { BackgroundColor = Color.red, TargetColor = new List<Color> { Color.white } };
        data.ColorOverrideDropdownIndex = 2;
        // Restart resets all static fields, so only what was written to PlayerPrefs survives, and
        // the Instance taken before is no longer the live one.
        Play.Restart();

        data = UserDataManager.Instance;
        Assert.Equal((3, 2, 12.5f, 51f, 4, 60.5), (data.CurrentLevel, data.LastPlayedLevel, data.LastScore, data.HighScore, data.HeartCount, data.Currency));
        Assert.Equal((2, 1, 2, 5), (data.SelectedBallID, data.SelectedPatternID, data.ExtraBalls, data.AutoModePower));
        // IsLevelOverride reads back false although LevelOverride 7 was stored, because only
        // IsBallAmountOverride was set explicitly; setting the override value alone does not turn
        // the flag on.
        Assert.Equal((false, 7, true, 9), (data.IsLevelOverride, data.LevelOverride, data.IsBallAmountOverride, data.BallAmountOverride));
        // IsColorOverride comes back true, although only ColorOverride was assigned.
        Assert.Equal((true, Color.red, Color.white, 2), (data.IsColorOverride, data.ColorOverride.BackgroundColor,
            data.ColorOverride.TargetColor[0], data.ColorOverrideDropdownIndex));
        // With CurrentLevel saved as 3, the menu label reads "LVL. 4".
        Assert.Contains("LVL. 4", Program.Show());
        Play.NoErrors();
    }

    [Fact]
    public void VideoFillRaisesThePowerChangeAndReportsTheRewardedAd()
    {
        Play.Start();
        Play.Click("PlayButton");
        Play.Run("wait 1");
        int raised = 0;
        // Subscribed only after the level is running, so raised counts only the click below.
        GameManager.Instance.OnAutoModePowerChange += () => raised++;
        // Baseline counts of the two Adjust event tokens, each expected to rise by exactly one.
        int shown = AdjustSent("os8smf"), completed = AdjustSent("dxh6q2");
        Play.Click("VideoFillButton");
        Play.Run("wait 0.8");
        // One power-change event, and AutoModePower reads 11 once the rewarded video has run.
        Assert.Equal((1, 11), (raised, UserDataManager.Instance.AutoModePower));
        Assert.True(!Play.Shows("VideoFillButton") && Play.Shows("AutoModeButton"));
        Assert.Equal((shown + 1, completed + 1), (AdjustSent("os8smf"), AdjustSent("dxh6q2")));
        Play.NoErrors();
    }

    [Fact]
    public void PoolReusesByKeyAndTakesBallsBackBeforeTheMenu()
    {
        Play.Start();
        Play.Click("PlayButton");
        Play.Run("wait 1");
        var pooler = ObjectPooler.Instance;
        var ball = Object.FindObjectOfType<PlayerHandler>();

        // Pooled objects carry Unity's instance names, so the key is checked as a prefix of the
        // name.
        var ruby = pooler.GetPooledObject<PlayerHandler>("BallRuby");
        Assert.StartsWith("BallRuby", ruby.name);
        ruby.Deactivate();
        // Deactivating returns the object to the pool, and the same key hands back that same
        // instance instead of a new one.
        Assert.Same(ruby, pooler.GetPooledObject<PlayerHandler>("BallRuby"));
        ruby.Deactivate();
        // The call with no key also returns the inactive ruby ball.
        Assert.Same(ruby, pooler.GetPooledObject<PlayerHandler>());

        GameManager.Instance.LoadMenuScene();
        Play.Run("wait 2");
        // The in-game ball survives the scene change: it still exists (Unity's overloaded null
        // check), it is inactive, and it is parented under the pooler.
        Assert.True(ball != null && !ball.gameObject.activeSelf && ball.transform.parent == pooler.transform);
        Play.Click("PlayButton");
        Play.Run("wait 1");
        // The next game reuses that pooled ball.
        Assert.Contains(ball, Object.FindObjectsOfType<PlayerHandler>());
        Play.NoErrors();
    }

    [Fact]
    public void PopupsShowUnderTheManagerAndCloseOnceWithOnClose()
    {
        Play.Start();
        Play.Click("ShopButton");
        var market = Object.FindObjectOfType<PopupMarket>();
        // Popups are parented under PopupManager rather than under the screen that opened them.
        Assert.Same(PopupManager.Instance.transform, market.transform.parent);
        Play.Run("wait 0.3");
        Assert.Equal(1f, market.transform.localScale.x, 3);
        // Run is used instead of Play.Click, because Click would fail the test on a covered
        // button; Run only logs the refusal, which the next lines check.
        Play.Run("click PlayButton", "wait 1");
        Assert.Contains("PlayButton is covered", Play.Log.ToString());
        Assert.Null(Object.FindObjectOfType<LevelHandler>());
        var cells = Object.FindObjectsOfType<BallMarketItem>().ToList();
        PopupBase closed = null;
        market.OnClose += p => closed = p;
        Play.Click("CloseButton");
        // OnClose passes the popup itself and runs during the click, and by then the popup is
        // destroyed, so it compares equal to null under Unity's overloaded equality.
        Assert.True(ReferenceEquals(closed, market) && market == null);
        Assert.All(cells, c => Assert.False(c.gameObject.activeSelf));
        Play.Click("ShopButton");
        // Reopening the shop shows only cells taken back from the pool on close, no new ones.
        Assert.All(Object.FindObjectsOfType<BallMarketItem>(), c => Assert.Contains(c, cells));

        var loading = PopupManager.Instance.Show<PopupLoading>(0.5f);
        Play.Run("wait 0.4");
        // The 0.5 s argument delays the opening: the popup is still at scale 0 after 0.4 s and at
        // full size by 0.8 s.
        Assert.Equal(0f, loading.transform.localScale.x);
        Play.Run("wait 0.4");
        Assert.Equal(1f, loading.transform.localScale.x, 3);
        int closes = 0;
        loading.OnClose += p => closes++;
        loading.Close(0.5f);
        // An immediate Close after the delayed one does not close the popup at once: nothing is
        // closed at 0.4 s, and OnClose fires exactly once by 0.6 s.
        loading.Close();
        Play.Run("wait 0.4");
        Assert.Equal(0, closes);
        Play.Run("wait 0.2");
        Assert.True(closes == 1 && loading == null);
        Play.NoErrors();
    }

    [Fact]
    public void ScreensFadeForTheirDurationsAndCallTheirHooks()
    {
        Play.Start();
        // The fade handler and the probe share one GameObject, and the fade handler drives the
        // hooks of the BaseUIHandler beside it.
        var go = new GameObject("Probe", typeof(RectTransform), typeof(CanvasGroup));
        var fade = go.AddComponent<MenuFadeHandler>();
        var screen = go.AddComponent<ProbeScreen>();
        // Appear returns the 0.25 s fade length, not the 0.5 s argument; AppearStarted fires at
        // once, while AppearCompleted comes between 0.6 s and 0.8 s, after the 0.5 s delay plus
        // the 0.25 s fade.
        Assert.Equal(0.25f, fade.Appear(0.5f));
        Assert.Equal(new[] { "AppearStarted" }, screen.Calls);
        Play.Run("wait 0.6");
        Assert.Single(screen.Calls);
        Play.Run("wait 0.2");
        Assert.Equal(("AppearCompleted", 1f), (screen.Calls.Last(), go.GetComponent<CanvasGroup>().alpha));

        Assert.Equal(0.25f, fade.Disappear());
        // The object stays active for the whole fade-out and is deactivated only when
        // DisappearCompleted fires.
        Assert.Equal(("DisappearStarted", true), (screen.Calls.Last(), go.activeSelf));
        Play.Run("wait 0.3");
        Assert.Equal(("DisappearCompleted", false), (screen.Calls.Last(), go.activeSelf));

        fade.Appear(0);
        // Disappear(true) returns 0 and hides the object within the call.
        Assert.Equal(0f, fade.Disappear(true));
        Assert.False(go.activeSelf);
        Play.Run("wait 0.5");
        // Skip(4) drops the first appear and disappear pairs; Appear(0) raised AppearStarted, but
        // its AppearCompleted never arrives once the instant Disappear cut in, even after 0.5 s.
        Assert.Equal(new[] { "AppearStarted", "DisappearStarted", "DisappearCompleted" }, screen.Calls.Skip(4));

        Play.Click("PlayButton");
        Play.Run("wait 1");
        // The InGame to GameOver transition reports 0.5 s, and 0.3 s later the game-over screen
        // shows ReplayButton but not SkipButton.
        Assert.Equal(0.5f, Object.FindObjectOfType<UIHandler>().Transition(UIHandlerType.InGame, UIHandlerType.GameOver));
        Play.Run("wait 0.3");
        Assert.True(!Play.Shows("SkipButton") && Play.Shows("ReplayButton"));
        Play.NoErrors();
    }

    /// <summary>Play.Start or Restart, the ad plugin's callbacks emptied as in a new process.</summary>

    [Fact]
    public void InterstitialsArePacedByGamesAndSeconds()
    {
        Play.Start();
        // Remote-config defaults the pacing below is traced against: 4, 2 and 3 for the interval,
        // games and first-ad seconds.
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object> { { "ads_interval", 4 }, { "max_games_between_ads", 2 }, { "max_seconds_for_first_ad", 3 } });
        int calls = 0, shows = MoPubSent("ShowInterstitialAd"), tracked = AdjustSent("7bkact");
        // ShowInterstitial runs its callback whether or not an ad plays, so expected counts
        // callbacks and shown counts real MoPub shows since the baseline.
        void Show(int expected, int shown)
        {
            ElteFen.ShowInterstitial(() => calls++);
            Assert.Equal((expected, shows + shown), (calls, MoPubSent("ShowInterstitialAd")));
        }
        // Right after start, with no game finished, the callback runs without an ad.
        Show(1, 0);
        ElteFen.OnGameFinished(false, 0);
        Show(2, 0);
        Play.Run("wait 2.5");
        // After one finished game and 2.5 s an ad is shown, but its callback waits until the ad
        // ends 0.2 s later, which also sends the 7bkact token.
        Show(2, 1);
        Play.Run("wait 0.2");
        Assert.Equal((3, tracked + 1), (calls, AdjustSent("7bkact")));

        ElteFen.OnGameFinished(false, 0);
        Show(4, 1);
        ElteFen.OnGameFinished(false, 0);
        // One game after that ad gives no ad, and the second game gives one, although well under 4
        // s have passed.
        Show(4, 2);
        Play.Run("wait 0.2");
        Assert.Equal(5, calls);

        ElteFen.OnGameFinished(false, 0);
        Play.Run("wait 3.5");
        Show(6, 2);
        Play.Run("wait 0.5");
        // With one game finished, 3.5 s is not enough and 4 s is, so seconds alone can allow an
        // ad; three ads give three tracked events.
        Show(6, 3);
        Play.Run("wait 0.2");
        Assert.Equal((7, tracked + 3), (calls, AdjustSent("7bkact")));
        Play.NoErrors();
    }

    [Fact]
    public void PremiumStopsInterstitialsAndBannersButNotRewardedAds()
    {
        Play.Start();
        int banners = MoPubSent("RequestBanner"), requests = MoPubSent("RequestInterstitialAd");
        int shows = MoPubSent("ShowInterstitialAd"), destroyed = MoPubSent("DestroyBanner");
        ElteFen.EnablePremium();
        // Going premium destroys the banner once and stops interstitials from being loaded.
        Assert.Equal(destroyed + 1, MoPubSent("DestroyBanner"));
        Assert.False(ElteFen.HasInterstitial());
        for (int i = 0; i < 3; i++) ElteFen.OnGameFinished(false, 0);
        int calls = 0;
        // The callback still runs immediately, with no ad, even after three finished games.
        ElteFen.ShowInterstitial(() => calls++);
        Assert.Equal(1, calls);
        bool? rewarded = null;
        ElteFen.ShowRewardedVideo(done => rewarded = done);
        Play.Run("wait 0.2");
        Assert.True(rewarded);

        Play.Restart();
        // After a restart the premium state is read back, and starting up requests no banner, no
        // interstitial and no show beyond the counts taken before premium.
        Assert.Equal((banners, requests, shows), (MoPubSent("RequestBanner"), MoPubSent("RequestInterstitialAd"), MoPubSent("ShowInterstitialAd")));
        Assert.True(ElteFen.HasRewardedVideo());
        Play.NoErrors();
    }

    [Fact]
    public void AFailedLoadIsRetriedAfterGrowingDelays()
    {
        Play.Start();
        int requests = MoPubSent("RequestInterstitialAd");
        void After(float seconds, int more)
        {
            Play.Run("wait " + seconds);
            Assert.Equal(requests + more, MoPubSent("RequestInterstitialAd"));
        }
        // Both failures arrive before any time passes.
        MoPubManager.OnInterstitialFailedEvent("interstitial-test", "no fill");
        MoPubManager.OnInterstitialFailedEvent("interstitial-test", "no fill");
        After(0.9f, 0);
        After(0.2f, 1);
        // The first retry comes between 0.9 s and 1.1 s and the second between 1.8 s and 2.1 s
        // after the failures; a later failure brings another request within 1.1 s.
        After(0.7f, 1);
        After(0.3f, 2);
        MoPubManager.OnInterstitialFailedEvent("interstitial-test", "no fill");
        After(1.1f, 3);
        Play.NoErrors();
    }

    [Fact]
    public void PriorityRandomIndexFollowsTheWeightsWithinTheList()
    {
        // Fixed seed so the 4000 draws and the ratio range below give the same counts on each run.
        Random.InitState(7);
        var counts = new int[4];
        for (int i = 0; i < 4000; i++) counts[Helper.GetPriorityRandomIndex(new[] { 0, 1, 3, -2 })]++;
        Assert.Equal(0, counts[0] + counts[3]);
        // A zero or negative weight is never picked, and weight 3 is drawn about three times as
        // often as weight 1.
        Assert.InRange(counts[2] / (double)counts[1], 2.6, 3.4);
        // All-zero weights and an empty list both give -1.
        Assert.Equal((-1, -1), (Helper.GetPriorityRandomIndex(new[] { 0, 0 }), Helper.GetPriorityRandomIndex(new int[0])));
        var picks = Enumerable.Range(0, 200).Select(_ => new[] { "a", "b", "c" }.GetRandomPriority(s => s == "a" ? 0 : 1)).ToList();
        // Weight 0 excludes "a", and 200 draws pick both of the other entries.
        Assert.Equal(new[] { "b", "c" }, picks.Distinct().OrderBy(p => p));
    }

    [Fact]
    public void ReviewIsAskedOnceThePlayCountsAreReached()
    {
        Play.Start();
        int Asked(params bool[] plays)
        {
            (ReviewManager.ReviewPopupWaitCount, ReviewManager.ReviewPopupFirstAppearanceWaitCount) = (10, 5);
            foreach (var won in plays) ReviewManager.CheckAndShowReviewNag("store", won);
            // Counts the request lines in the log since the last Start or Restart, so the result
            // is a running total, not a per-call count.
            return Play.Log.ToString().Split("RequestStoreReview").Length - 1;
        }
        Assert.Equal(0, Asked(true, true, true, true, false));
        Assert.Equal(1, Asked(true));
        Assert.Equal(1, Asked(Enumerable.Repeat(true, 9).ToArray()));
        Play.Restart();
        // The restart clears the log, and the sixteenth play, ten after the first request, asks
        // again, so the play count is kept across the restart.
        Assert.Equal(1, Asked(true));
        Play.NoErrors();
    }
}
