/*
 * Drives the fortune wheel and the free-spin timer in the running game. Each test seeds Unity's
 * random generator before opening the wheel, so the drawn slices repeat. Results are read back
 * from the scene: the wheel's slice list, the disc child under the pointer, and the reward texts
 * and icons. The next free-spin time is stored as an invariant-culture date string under one
 * preference key. Tests preset that key through Play.Start to put the timer before or after its
 * due time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.UI;
using Xunit;

public class WheelTests
{
    /// <summary>
    /// Tests write this entry with DateTime.ToString in the invariant culture, so it must read back
    /// the same whatever the current culture.
    /// </summary>
    const string NextFreeSpinKey = "Hitblocks.NextFreeSpinAvailableAt";

    /// <summary>
    /// Reads the wheel's "slices" field by name. Its order matches the disc's children and the
    /// SliceIcon and SliceAmount objects by index.
    /// </summary>
    static List<RewardDetails> Slices() => (List<RewardDetails>)Kit.Get(Program.Find("Wheel").GetComponent<FortuneWheel>(), "slices");

    static string Text(string name) => Program.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>The slice now under the pointer at the top of the wheel.</summary>
    static int SliceAtPointer()
    {
        var disc = Program.Find("WheelDisc").transform;
        // DeltaAngle wraps the angle, so 359.5 degrees counts as 0.5 off. Single throws unless
        // exactly one child sits within 1 degree, so the wheel must have stopped on a slice
        // centre.
        return Enumerable.Range(0, disc.childCount).Single(k => Mathf.Abs(Mathf.DeltaAngle(disc.GetChild(k).eulerAngles.z, 0)) < 1);
    }

    static void OpenWheel(int seed)
    {
        // Seeding before the click fixes which rewards fill the slices and which one is drawn.
        UnityEngine.Random.InitState(seed);
        Play.Click("WheelButton");
        Play.Run("wait 0.5");
    }

    [Fact]
    public void FreeSpinGivesTheDrawnRewardOnClaim()
    {
        Play.Start();
        Assert.True(Play.Shows("SpinReady"));
        OpenWheel(0);
        // The time saved under one culture reads the same under another.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Play.Click("SpinButton");
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // The spin pushes the free time about 18 hours ahead. The lower bound of 17.9 allows
            // for the time the test itself takes.
            Assert.InRange(FreeSpinCountdownManager.Instance.TimeUntilFreeSpin().TotalHours, 17.9, 18);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Play.Run("wait 0.5");
        // Neither close nor claim is offered during the spin, and 3.7 more seconds lets the wheel
        // stop.
        Assert.False(Play.Shows("CloseButton"));
        Assert.False(Play.Shows("ClaimButton"));
        Play.Run("wait 3.7");

        var won = Slices()[SliceAtPointer()];
        // Seed 0 lands on a heart reward.
        Assert.Equal(RewardType.Heart, won.RewardType);
        Assert.Equal(won.Amount.ToString(), Text("AmountText"));
        Assert.Same(won.Sprite, Program.Find("RewardIcon").GetComponent<Image>().sprite);
        Assert.True(Play.Shows("CloseButton"));
        Play.Click("ClaimButton");
        Play.Run("wait 1");
        // A fresh game has no hearts, so the count equals the amount won.
        Assert.Equal("x" + won.Amount, Text("HeartsText"));
        Assert.Equal(won.Amount, UserDataManager.Instance.HeartCount);
        Assert.Contains("[Device] RegisterForNotifications", Play.Log.ToString());

        // The countdown restarted from 18 hours and shows as hours : minutes : seconds.
        Assert.Matches(@"^17 : 59 : \d\d$", Text("TimeRemaining"));
        Assert.True(Play.Shows("SpinNowButton"));
        Assert.False(Play.Shows("SpinButton"));
        Assert.False(Play.Shows("SpinReady"));
        Play.NoErrors();
    }

    [Fact]
    public void PauseSchedulesTheRemindersAndResumeClearsThem()
    {
        var freeSpin = DateTime.Now.AddHours(5);
        Play.Start((NextFreeSpinKey, freeSpin.ToString(CultureInfo.InvariantCulture)));
        Play.Run("pause");
        var reminders = NotificationServices.scheduledLocalNotifications;
        // One reminder for the free spin plus three return reminders.
        Assert.Equal(4, reminders.Length);
        // The first reminder fires at the saved free-spin time, within a second.
        Assert.InRange((reminders[0].fireDate - freeSpin).TotalSeconds, -1, 1);
        Assert.True(reminders[0].alertTitle.Contains("Free spin ready") || reminders[0].alertTitle.Contains("Your daily prize"));
        var texts = new Dictionary<string, string>
        {
            ["Rubies are waiting"] = "Come back and collect them!",
            ["Missing something?"] = "New levels are ready for you.",
            ["Show your aim"] = "Beat your high score today.",
        };
        var days = new[] { 1, 3, 5 };
        for (var i = 0; i < 3; i++)
        {
            // Reminders 1 to 3 fire 1, 3 and 5 days from now, each with a title from the table and
            // its matching body.
            Assert.InRange((reminders[i + 1].fireDate - DateTime.Now.AddDays(days[i])).TotalMinutes, -1, 1);
            var title = texts.Keys.Single(t => reminders[i + 1].alertTitle.Contains(t));
            Assert.Equal(texts[title], reminders[i + 1].alertBody);
        }
        // Three distinct titles, so no return message repeats.
        Assert.Equal(3, reminders.Skip(1).Select(r => r.alertTitle).Distinct().Count());

        Play.Run("resume");
        Assert.Empty(NotificationServices.scheduledLocalNotifications);
        Play.NoErrors();
    }

    [Fact]
    public void WheelSlicesTakeOneRewardPerGroupThenEasyOnesThePresentAndEasiestOnes()
    {
        // The win-chance group of each of the eight slices, by slice index. It is the same for
        // every seed.
        var groups = new[]
        {
            WinChanceGroup.HardestToWin, WinChanceGroup.HardToWin, WinChanceGroup.EasyToWin, WinChanceGroup.EasiestToWin,
            WinChanceGroup.EasyToWin, WinChanceGroup.EasyToWin, WinChanceGroup.HardToWin, WinChanceGroup.EasiestToWin,
        };
        // The sticker's ball is already unlocked: the hardest slice is never the sticker.
        Play.Start(("UnlockedBall5", 1));
        for (var seed = 0; seed < 3; seed++)
        {
            OpenWheel(seed);
            var slices = Slices();
            Assert.Equal(groups, slices.Select(s => s.WinChanceGroup));
            // Slice 6 holds the present for each seed and is the only slice without an amount
            // text.
            Assert.Same(RewardManager.Instance.present, slices[6]);
            // With the sticker's ball unlocked, the hardest slice holds a MoreRuby reward instead.
            Assert.Equal(RewardType.MoreRuby, slices[0].RewardType);
            for (var k = 0; k < 8; k++)
            {
                Assert.Same(slices[k].Sprite, Program.Find("SliceIcon" + k).GetComponent<Image>().sprite);
                Assert.Equal(k != 6, Play.Shows("SliceAmount" + k));
                if (k != 6) Assert.Equal(slices[k].Amount.ToString(), Text("SliceAmount" + k));
            }
            // Closing between seeds lets the next click reopen and redraw the wheel.
            Play.Click("CloseButton");
            Play.Run("wait 0.5");
        }

        // A locked sticker can take the hardest slice: its ball's icon, no amount.
        Play.Start();
        // Seed 1 draws the sticker for the hardest slice.
        OpenWheel(1);
        var sticker = (UnlockableRewardDetails)Slices()[0];
        Assert.Equal(RewardType.Sticker, sticker.RewardType);
        Assert.Same(sticker.Sprite, Program.Find("SliceIcon0").GetComponent<Image>().sprite);
        Assert.False(Play.Shows("SliceAmount0"));
        // Applying the sticker unlocks its ball and selects it as ball 5.
        RewardManager.ApplyReward(sticker);
        Assert.True(sticker.UnlockableDetails.IsUnlocked);
        Assert.Equal(5, UserDataManager.Instance.SelectedBallID);
        Play.NoErrors();
    }

    [Fact]
    public void WinChancesDrawTheSliceTheWheelStopsAt()
    {
        Assert.True(RewardManager.WinChanceOf(WinChanceGroup.HardestToWin) < RewardManager.WinChanceOf(WinChanceGroup.HardToWin));
        Assert.True(RewardManager.WinChanceOf(WinChanceGroup.HardToWin) < RewardManager.WinChanceOf(WinChanceGroup.EasyToWin));
        Assert.True(RewardManager.WinChanceOf(WinChanceGroup.EasyToWin) < RewardManager.WinChanceOf(WinChanceGroup.EasiestToWin));

        Play.Start(("UnlockedBall5", 1));
        OpenWheel(7);
        var wheel = Program.Find("Wheel").GetComponent<FortuneWheel>();
        var disc = Program.Find("WheelDisc").transform;
        var wins = new Dictionary<WinChanceGroup, int>();
        int hearts = 0, rubies = 0;
        for (var i = 0; i < 100; i++)
        {
            // Killing the disc tween with complete set jumps the disc to its end, so the pointer
            // check runs at once.
            wheel.Spin();
            Assert.True(wheel.SpinInProgress);
            DOTween.Kill(disc, true);
            var won = Slices()[SliceAtPointer()];
            // The reward icon matches the slice the disc stopped at, so the drawn slice and the
            // stopping angle agree.
            Assert.Same(won.Sprite, Program.Find("RewardIcon").GetComponent<Image>().sprite);
            wins[won.WinChanceGroup] = wins.GetValueOrDefault(won.WinChanceGroup) + 1;
            hearts += won.RewardType == RewardType.Heart ? won.Amount : 0;
            rubies += won.RewardType == RewardType.Ruby || won.RewardType == RewardType.MoreRuby ? won.Amount : 0;
            Play.Click("ClaimButton");
        }
        // Weights 5, 100 + 100, 300 * 3 and 1000 * 2 of 3105.
        Assert.InRange(wins.GetValueOrDefault(WinChanceGroup.HardestToWin), 0, 2);
        Assert.InRange(wins[WinChanceGroup.HardToWin], 2, 13);
        Assert.InRange(wins[WinChanceGroup.EasyToWin], 18, 40);
        Assert.InRange(wins[WinChanceGroup.EasiestToWin], 52, 78);
        // From a zero start, the saved totals equal the sum of every Heart win and of every Ruby
        // or MoreRuby win.
        Assert.Equal(hearts, UserDataManager.Instance.HeartCount);
        Assert.Equal(rubies, UserDataManager.Instance.Currency);
        Assert.Equal("x" + hearts, Text("HeartsText"));
        Play.NoErrors();
    }

    [Fact]
    public void FreeSpinOnlyWhenItsTimeHasComeOtherwiseSpinNowWithARewardedAd()
    {
        Play.Start((NextFreeSpinKey, DateTime.Now.AddHours(2).AddMinutes(3).ToString(CultureInfo.InvariantCulture)));
        Play.Run("wait 0.5");
        Assert.False(Play.Shows("SpinReady"));
        OpenWheel(2);
        // Two hours and two or three minutes remain, depending on how many seconds have passed
        // since the start.
        Assert.Matches(@"^02 : 0[23] : \d\d$", Text("TimeRemaining"));
        Assert.False(Play.Shows("SpinButton"));
        // With no free spin due, Spin Now shows a rewarded video and then spins.
        Play.Click("SpinNowButton");
        Assert.Contains("[MoPub] ShowRewardedVideo", Play.Log.ToString());
        Play.Run("wait 0.5");
        Assert.True(Program.Find("Wheel").GetComponent<FortuneWheel>().SpinInProgress);
        Assert.False(Play.Shows("CloseButton"));
        Play.Run("wait 4");
        Play.Click("ClaimButton");
        // The ad-paid spin leaves the free-spin time where it was, still about 122 minutes off.
        Assert.InRange(FreeSpinCountdownManager.Instance.TimeUntilFreeSpin().TotalMinutes, 121, 124);

        // A saved time one minute in the past makes the free spin ready, so the countdown is
        // hidden.
        Play.Start((NextFreeSpinKey, DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture)));
        Play.Run("wait 0.5");
        Assert.True(Play.Shows("SpinReady"));
        OpenWheel(2);
        Assert.True(Play.Shows("SpinButton"));
        Assert.False(Play.Shows("SpinNowButton"));
        Assert.False(Play.Shows("TimeRemaining"));
        Play.NoErrors();
    }
}
