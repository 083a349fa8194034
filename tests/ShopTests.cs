/*
 * Drives the ball and pattern shop through MarketManager, the market cells and their confirmation
 * popups. Setup goes through PlayerPrefs passed to Play.Start: currency, level, unlock flags and
 * selections. Cells are found by Details.Id among the live cells. Their private parts are read
 * with Kit.Get by field name, and their buttons are clicked with Host.Click, which skips
 * Play.Click's on-screen and covered checks.
 */
using System.Linq;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    static void OpenShop()
    {
        Play.Click("ShopButton");
        // Leaves time for the popup's opening animation before cells are read.
        Play.Run("wait 0.5");
    }

    /// <summary>
    /// Single throws if no cell or more than one cell has the id, so leftover duplicates from the
    /// pool would fail here.
    /// </summary>
    static BallMarketItem Ball(int id) => Object.FindObjectsOfType<BallMarketItem>().Single(c => c.Details.Id == id);

    static PatternMarketItem Pattern(int id) => Object.FindObjectsOfType<PatternMarketItem>().Single(c => c.Details.Id == id);

    /// <summary>Clicks the named button of a shop cell and lets a frame pass.</summary>
    static void Tap(Component cell, string button)
    {
        // Finds the button among the cell's children by name; the assertion message names the
        // button that did not respond.
        Assert.True(Host.Click(cell.transform.Find(button).gameObject), button);
        Host.Step();
    }

    static bool On(Component cell, string part) => ((GameObject)Kit.Get(cell, part)).activeSelf;

    static string Text(Component cell, string part) => ((TMP_Text)Kit.Get(cell, part)).text;

    static UserDataManager Data => UserDataManager.Instance;

    [Fact]
    public void BuyABall()
    {
        // Currency is passed as a string, which Play.Start saves with SetString.
        Play.Start(("Currency", "300"));
        Assert.True(Play.Shows("NewIcon"));
        OpenShop();
        Assert.Equal("250", Text(Ball(1), "rubyAmountText"));
        Tap(Ball(1), "BuyButton");
        var confirm = Object.FindObjectOfType<PopupBallConfirmation>();
        Assert.Equal("BallRuby", ((Image)Kit.Get(confirm, "icon")).sprite.name);
        Assert.Equal("250", Text(confirm, "rubyAmountText"));
        Play.Click("ConfirmButton");
        // Buying ball 1 for 250 out of 300 leaves 50, and the new ball becomes the selection at
        // once.
        Assert.Equal(50, Data.Currency);
        Assert.Equal(1, Data.SelectedBallID);
        Assert.True(On(Ball(1), "selectedObj"));
        // The default ball 0 drops from selected to unlocked.
        Assert.True(On(Ball(0), "unlockedObj"));
        // With 50 left the player can afford nothing, so the NewIcon hint goes away.
        Assert.False(Play.Shows("NewIcon"));

        // Closing hands every cell back to the pool, and the next opening reuses them.
        Play.Click("CloseButton");
        var pooled = ObjectPooler.Instance.GetComponentsInChildren<MarketItem>(true);
        // All ten cells, the six balls and four regular patterns, sit inactive under the pooler
        // after closing.
        Assert.Equal(10, pooled.Length);
        Assert.All(pooled, c => Assert.False(c.gameObject.activeSelf));
        OpenShop();
        // The inactive-inclusive search still finds ten, so reopening reused the pooled cells
        // instead of making new ones.
        Assert.Equal(10, Object.FindObjectsOfType<MarketItem>(true).Length);
        Play.Click("CloseButton");

        Play.Click("PlayButton");
        Play.Run("wait 3");
        // The next game spawns the selected ruby ball.
        Assert.StartsWith("BallRuby", Object.FindObjectsOfType<PlayerHandler>().Single().name);
        Play.NoErrors();
    }

    [Fact]
    public void UnlockByVideos()
    {
        Play.Start();
        OpenShop();
        Assert.Equal("x3", Text(Ball(2), "videoAmountText"));
        Tap(Ball(2), "WatchButton");
        Play.Run("wait 0.5");
        // Each watched video lowers the count by one, and the ball stays unselected (-1) until the
        // last one.
        Assert.Equal("x2", Text(Ball(2), "videoAmountText"));
        Assert.Equal(-1, Data.SelectedBallID);
        Tap(Ball(2), "WatchButton");
        Play.Run("wait 0.5");
        Tap(Ball(2), "WatchButton");
        Play.Run("wait 0.5");
        Assert.True(On(Ball(2), "selectedObj"));
        Assert.False(On(Ball(2), "watchObj"));
        // The third video unlocks and selects the ball together.
        Assert.Equal(2, Data.SelectedBallID);
        Assert.True(BallDetails.IsThisUnlocked(2));
        Play.NoErrors();
    }

    [Fact]
    public void SecretPatternAfterLevel7()
    {
        // Starting at level 6, finishing one level reaches level 7, where the secret pattern is
        // offered.
        Play.Start(("CurrentLevel", 6));
        Play.Click("PlayButton");
        Play.Run("wait 3");
        var wall = Object.FindObjectOfType<SelectedPatternHandler>().GetComponent<MeshRenderer>();
        Assert.Equal("PatternDefault", wall.sharedMaterial.name);

        // Every target hit, as the level's own hit-everything key does.
        foreach (var target in LevelHandler.Instance.Targets.ToList())
        {
            target.Intervened();
        }
        // Steps at most 1000 frames, so an offer that never appears fails at Find below instead of
        // hanging.
        for (var i = 0; i < 1000 && !Play.Shows("SkinIcon"); i++)
        {
            Host.Step();
        }
        Assert.Equal("PatternSecret", ((Image)Program.Find("SkinIcon").GetComponent<Image>()).sprite.name);
        Assert.Equal(7, Data.CurrentLevel);
        Assert.False(Play.Shows("NoThanksText"));
        // The NoThanks option appears only after a delay of about 2.5 s, and its button is
        // clickable.
        Play.Run("wait 2.5");
        Assert.True(Play.Shows("NoThanksText"));
        Assert.True(Program.Find("NoThanksButton").GetComponent<Button>().interactable);

        Play.Click("WatchButton");
        Play.Run("wait 0.5");
        Assert.Equal(4, Data.SelectedPatternID);
        // Watching a video selects pattern 4, and the wall of the running level switches to its
        // material right away.
        Assert.Equal("PatternSecret", wall.sharedMaterial.name);
        Assert.True(Play.Shows("ClaimButton"));
        Play.NoErrors();
    }

    [Fact]
    public void StatesOfBallsAndPatterns()
    {
        Play.Start(("UnlockedBall1", 1), ("UnlockedBall4", 1), ("SelectedPatternID", 1), ("UnlockedPattern1", 1));
        var market = MarketManager.Instance;
        // Balls are listed in the asset's order, not by id.
        Assert.Equal(new[] { 0, 1, 5, 2, 3, 4 }, market.GetAllBalls().Select(b => b.Id));
        // Ball 0 is selected because none is saved. Ball 4 shows PremiumPack although
        // UnlockedBall4 is set, and with 0 rubies ball 5 still shows Buy.
        Assert.Equal(new[] { MarketState.Selected, MarketState.Unlocked, MarketState.Buy, MarketState.Watch, MarketState.FollowRuby, MarketState.PremiumPack },
            market.GetAllBalls().Select(b => b.State));
        // The saved selection of pattern 1 demotes the default pattern 0 to Unlocked.
        Assert.Equal(new[] { MarketState.Unlocked, MarketState.Selected, MarketState.Watch, MarketState.FollowRuby },
            market.GetRegularPatterns().Select(p => p.State));
        Assert.Equal(MarketState.LockedSecret, market.GetSecretPatterns().Single().State);

        OpenShop();
        Assert.True(On(Ball(5), "buyObj") && On(Ball(5), "cannotAffordObj"));
        Assert.True(On(Ball(4), "premiumPackObj"));
        Play.Click("PatternsTab");
        Assert.True(Play.Shows("PatternsTabSelected") && Play.Shows("BallsTab") && Play.Shows("PatternsContent"));
        Assert.False(Play.Shows("BallsContent") || Play.Shows("PatternsTab") || Play.Shows("BallsTabSelected"));
        // A locked secret pattern is left out of the list.
        Assert.Equal(new[] { 0, 1, 2, 3 }, Program.Find("PatternsContent").GetComponentsInChildren<PatternMarketItem>().Select(c => c.Details.Id));

        // Follow opens the page and unlocks a moment later.
        Tap(Pattern(3), "FollowButton");
        Assert.Contains("OpenURL: instagram://", Play.Log.ToString());
        // The state is still FollowRuby right after the tap; the unlock and selection come 0.3 s
        // later.
        Assert.Equal(MarketState.FollowRuby, Pattern(3).Details.State);
        Play.Run("wait 0.3");
        Assert.Equal(3, Data.SelectedPatternID);
        Assert.True(On(Pattern(3), "selectedObj") && On(Pattern(1), "unlockedObj"));

        // A premium ball follows the purchase, not its saved flag: its cell opens the purchase popup.
        Play.Click("BallsTab");
        Tap(Ball(4), "PremiumButton");
        Assert.True(Play.Shows("PremiumBuyButton"));
        Assert.Equal(MarketState.PremiumPack, Ball(4).Details.State);

        // An unlocked secret pattern is listed before the regular ones.
        Play.Start(("UnlockedPattern4", 1));
        OpenShop();
        Play.Click("PatternsTab");
        Assert.Equal(new[] { 4, 0, 1, 2, 3 }, Object.FindObjectsOfType<PatternMarketItem>().Select(c => c.Details.Id));
        Assert.True(On(Pattern(4), "unlockedObj") && ((Image)Kit.Get(Pattern(4), "secretIcon")).gameObject.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void AffordabilityRoundsTheBalance()
    {
        // The cheapest price is the pattern's 200: 199.6 counts as 200, 199.4 as 199.
        Play.Start(("Currency", "199.6"));
        // At 199.6 the pattern's 200 counts as affordable, so the hint shows and Buy opens the
        // confirmation.
        Assert.True(Play.Shows("NewIcon"));
        OpenShop();
        Play.Click("PatternsTab");
        Tap(Pattern(1), "BuyButton");
        Assert.NotNull(Object.FindObjectOfType<PopupPatternConfirmation>());

        Play.Start(("Currency", "199.4"));
        Assert.False(Play.Shows("NewIcon"));
        OpenShop();
        // Ball 1 at 250 and pattern 1 at 200 are both unaffordable at 199.4.
        Tap(Ball(1), "BuyButton");
        Play.Click("PatternsTab");
        Tap(Pattern(1), "BuyButton");
        Host.Step(3);
        Assert.Null(Object.FindObjectOfType<PopupConfirmation>());
        // Instead of a popup, the cell is left turned away from zero rotation three frames after
        // the tap.
        Assert.NotEqual(0f, Pattern(1).transform.eulerAngles.z);
        Play.Run("wait 1");
        // The balance and the pattern's Buy state are unchanged a second later.
        Assert.Equal(199.4, Data.Currency);
        Assert.Equal(MarketState.Buy, Pattern(1).Details.State);
        Play.NoErrors();
    }

    [Fact]
    public void DefaultSelection()
    {
        Play.Start();
        var market = MarketManager.Instance;
        // With nothing saved, MarketManager resolves both selections to entry 0 and marks them
        // Selected.
        Assert.Equal(0, market.CurrentBallDetails.Id);
        Assert.Equal(0, market.CurrentPatternDetails.Id);
        Assert.Equal(MarketState.Selected, market.GetAllBalls().Single(b => b.Id == 0).State);
        Assert.Equal(MarketState.Selected, market.GetRegularPatterns().Single(p => p.Id == 0).State);

        // A saved id that matches nothing falls back to the default entry.
        Play.Start(("SelectedBallID", 99), ("SelectedPatternID", 99));
        market = MarketManager.Instance;
        // Ids that match no entry resolve to the entries whose UnlockType is Default.
        Assert.Equal(UnlockType.Default, market.CurrentBallDetails.UnlockType);
        Assert.Equal(UnlockType.Default, market.CurrentPatternDetails.UnlockType);

        // A saved pick is resolved at start, and the game's ball and wall use it.
        Play.Start(("SelectedBallID", 5), ("SelectedPatternID", 2));
        Assert.Equal(5, MarketManager.Instance.CurrentBallDetails.Id);
        Assert.Equal(2, MarketManager.Instance.CurrentPatternDetails.Id);
        Play.Click("PlayButton");
        Play.Run("wait 3");
        // The level spawns the ball and wall of the saved ids 5 and 2.
        Assert.StartsWith("BallSticker", Object.FindObjectsOfType<PlayerHandler>().Single().name);
        Assert.Equal("PatternVideo", Object.FindObjectOfType<SelectedPatternHandler>().GetComponent<MeshRenderer>().sharedMaterial.name);
        Play.NoErrors();
    }
}
