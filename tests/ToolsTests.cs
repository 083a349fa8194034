/*
 * Exercises the in-game tools panel and the upgradeable item formulas. The scene tests start the
 * game, open the tools with the "tools" command, drive the palette editor, colour picker and
 * in-app browser by clicking named objects, and end with Play.NoErrors. The item tests build a
 * setup in memory, step its level, and check price, power and the level saved under the "Sword"
 * preference key.
 */
using System;
using System.Linq;
using GarnoNo;
using GarnoNo.Economy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsTests
{
    /// <summary>
    /// Reads the colour a swatch shows from its Image, so the name must match an object such as
    /// "BackgroundSwatch".
    /// </summary>
    static Color Swatch(string name) => Program.Find(name + "Swatch").GetComponent<Image>().color;

    /// <summary>Taps the swatch, moves the picker's sliders to the colour and applies it.</summary>
    static void Paint(string swatch, float r, float g, float b)
    {
        Play.Click(swatch + "Swatch");
        // Invariant formatting keeps the decimal point as "0.2" even under a culture that writes
        // "0,2", so the slider commands read the same everywhere.
        Play.Run(FormattableString.Invariant($"set RedSlider {r}"), FormattableString.Invariant($"set GreenSlider {g}"),
            FormattableString.Invariant($"set BlueSlider {b}"));
        Play.Click("ApplyColorButton");
    }

    /// <summary>
    /// Sets only the save key, the two curve flags and the power thresholds, so the formula tests
    /// rely on the setup's other defaults, which give 100 for the first level's price and power.
    /// Every item shares the "Sword" key, so an item built later reads the level an earlier one
    /// saved.
    /// </summary>
    static UpgradeableItem<UpgradeableItemSetup> Item(bool priceExponential, bool powerExponential, params int[] multiplierLevels)
    {
        var setup = ScriptableObject.CreateInstance<UpgradeableItemSetup>();
        setup.SaveKey = "Sword";
        setup.IsPriceExponential = priceExponential;
        setup.IsPowerExponential = powerExponential;
        setup.PowerMultiplierLevels = multiplierLevels.ToList();
        return new UpgradeableItem<UpgradeableItemSetup> { Setup = setup };
    }

    [Fact]
    public void EditedPaletteColoursTheNextLevel()
    {
        Play.Start();
        Play.Click("PlayButton");
        Play.Run("wait 2", "tools");
        Paint("Background", 0.2f, 0.4f, 0.6f);
        // Closing the editor hands the edited palette over, and the next level takes its
        // background from it.
        Play.Click("PaletteEditorToggle");
        Play.Click("NextLevelButton");
        Play.Run("wait 3");

        var background = UnityEngine.Object.FindObjectOfType<BackgroundColorHandler>().GetComponent<SpriteRenderer>();
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1), background.color);
        Assert.Contains("level 2", Program.Show());
        Play.NoErrors();
    }

    [Fact]
    public void PaletteEditorStartsOnTheSavedChoiceAndEditsACopy()
    {
        // Index 1 is saved before start, so the editor must open on the second palette rather than
        // the first.
        Play.Start(("ColorOverrideDropdownIndex", 1));
        Play.Run("tools");
        var palettes = LevelColorManager.Instance.ColorDetails.ColorPalette.List;
        var dropdown = Program.Find("PaletteDropdown").GetComponent<TMP_Dropdown>();
        // Options are named by position, from Palette0 upward, with one option per palette in the
        // colour asset.
        Assert.Equal(palettes.Select((p, i) => "Palette" + i), dropdown.options.Select(o => o.text));
        Assert.Contains("Palette1", Program.Show());
        Assert.Equal(palettes[1].BackgroundColor, Swatch("Background"));
        Assert.Equal(palettes[1].isDark, Program.Find("IsDarkToggle").GetComponent<Toggle>().isOn);

        // Choosing a palette shows a copy of it; edits leave the asset's palette alone.
        Play.Run("set PaletteDropdown 0");
        var original = palettes[0].BarColor;
        Assert.Equal(palettes[0].BackgroundColor, Swatch("Background"));
        Play.Click("BarSwatch");
        Assert.Equal(original, Program.Find("ColorPicker").GetComponent<ColorPicker>().CurrentColor);
        // Another swatch while the picker is open takes it over; the first keeps its colour.
        Paint("Background", 1, 0, 0);
        Paint("Target2", 0, 0, 1);
        Assert.Equal(original, Swatch("Bar"));
        Assert.Equal(Color.red, Swatch("Background"));
        Assert.Equal(new Color(0, 0, 1, 1), Swatch("Target2"));
        Assert.Equal(original, palettes[0].BarColor);
        // Flips dark mode on the copy, so the saved override must hold the opposite of palette 0's
        // flag.
        Play.Click("IsDarkToggle");

        // Closing hands the palette and the choice over; reopening starts on them.
        Play.Click("PaletteEditorToggle");
        var saved = UserDataManager.Instance.ColorOverride;
        Assert.True(UserDataManager.Instance.IsColorOverride);
        Assert.Equal(0, UserDataManager.Instance.ColorOverrideDropdownIndex);
        Assert.Equal(Color.red, saved.BackgroundColor);
        Assert.Equal(new Color(0, 0, 1, 1), saved.TargetColor[1]);
        Assert.Equal(!palettes[0].isDark, saved.isDark);
        Assert.NotEqual(Color.red, palettes[0].BackgroundColor);
        // Reopening shows the saved red background, not palette 0's own colour.
        Play.Run("tools");
        Assert.Equal(Color.red, Swatch("Background"));
        Play.NoErrors();
    }

    [Fact]
    public void PagePingRunsTheScript()
    {
        Play.Start();
        Play.Run("tools");
        Play.Click("OpenBrowserButton");
        // Opened URLs are recorded in order, so Last is the one this button opened.
        Assert.Equal("http://www.google.com", InAppBrowser.OpenedUrls.Last());
        Play.Click("ClearCacheButton");
        Assert.Contains("[InAppBrowser] ClearCache", Play.Log.ToString());

        // The plugin sends the page's messages to the bridge object by name.
        var bridge = Program.Find("InAppBrowserBridge");
        // The script count is taken first so that the later check sees only scripts these messages
        // caused.
        var scripts = InAppBrowser.ExecutedScripts.Count;
        // RequireReceiver makes Unity report an error if nothing on the bridge handles the method.
        // Matching is case-sensitive, so "Ping" and "hello" run no script and only "ping" answers.
        bridge.SendMessage("OnBrowserJSCallback", "Ping", SendMessageOptions.RequireReceiver);
        bridge.SendMessage("OnBrowserJSCallback", "hello", SendMessageOptions.RequireReceiver);
        Assert.Equal(scripts, InAppBrowser.ExecutedScripts.Count);
        bridge.SendMessage("OnBrowserJSCallback", "ping", SendMessageOptions.RequireReceiver);
        Assert.Equal(new[] { "alert('pong!')" }, InAppBrowser.ExecutedScripts.Skip(scripts));
        Play.NoErrors();
    }

    [Fact]
    public void UpgradedItemPricesAndPowersTheNextLevel()
    {
        // Both item tests write the "Sword" level, so each one resets first.
        Host.Reset();
        var item = Item(true, false, 5, 10);
        // Six increases from the unbought level -1 end at level 5.
        for (var i = 0; i < 6; i++)
        {
            item.IncreaseLevel();
        }
        Assert.Equal(5, PlayerPrefs.GetInt("Sword"));
        // Price uses the next level, here 6: 100 * 1.1^6 is about 177.16.
        Assert.Equal(100 * Math.Pow(1.1, 6), item.GetCurrentPrice(), 9);
        // Next level 6 has passed threshold 5, so the increase doubles: 100 + 200 * 5 = 1100 now
        // and 100 + 200 * 6 = 1300 next.
        Assert.Equal(1100, item.GetCurrentPower());
        Assert.Equal(1300, item.GetNextPower());
        // A new item on the same key reads the saved level 5.
        Assert.Equal(5, Item(true, false).CurrentLevel);
    }

    [Fact]
    public void FormulaRules()
    {
        Host.Reset();
        Assert.Equal(133.1, FormulaHelper.CalculateValue(100, 1.1, 3), 9);

        // Never bought: default level -1, saved back on first read; the first level costs the base price.
        var linear = Item(false, false);
        Assert.Equal(100, linear.GetCurrentPower());
        Assert.Equal(100, linear.GetCurrentPrice(), 9);
        // The default 7 is ignored because the first read wrote -1 back.
        Assert.Equal(-1, PlayerPrefs.GetInt("Sword", 7));
        var exponential = Item(true, true);
        Assert.Equal(100, exponential.GetCurrentPrice(), 9);
        Assert.Equal(100, exponential.GetCurrentPower());
        Assert.Equal(10000, exponential.GetNextPower());

        // Linear: base + multiplier * next level; each change saves and reprices.
        linear.IncreaseLevel();
        linear.IncreaseLevel();
        linear.IncreaseLevel();
        // Three increases reach level 2. Price uses next level 3: 100 + 1.1 * 3 = 103.3. Power
        // uses level 2, giving 100 + 100 * 2 = 300, and next level 3 gives 400.
        Assert.Equal(103.3, linear.GetCurrentPrice(), 9);
        Assert.Equal(300, linear.GetCurrentPower());
        Assert.Equal(400, linear.GetNextPower());
        // Reset lands on level 0, not -1, and saves it, so price becomes 100 + 1.1 * 1 = 101.1.
        linear.ResetLevel();
        Assert.Equal(0, PlayerPrefs.GetInt("Sword"));
        Assert.Equal(101.1, linear.GetCurrentPrice(), 9);

        // An exponential value is never below its level.
        var small = Item(true, false);
        small.Setup.PriceBaseValue = 0.5;
        small.Setup.PriceMultiplier = 1;
        small.IncreaseLevel();
        small.IncreaseLevel();
        // 0.5 * 1^n is 0.5 at every level, so the 3 comes from the lower bound and not from the
        // formula.
        Assert.Equal(3, small.GetCurrentPrice());

        // Power multiplier levels double the increase for each threshold passed by the next level.
        PlayerPrefs.SetInt("Sword", 8);
        var doubled = Item(false, false, 5, 10);
        // Next level 9 has passed only threshold 5, which gives index 1. One level further, 10
        // also reaches threshold 10, which gives index 2.
        Assert.Equal(1, doubled.GetTargetPowerMultiplierIndex());
        Assert.Equal(2, doubled.GetTargetPowerMultiplierIndex(1));
        // Each index doubles the increase, so index 1 gives 2 times for level 8 and index 2 gives
        // 4 times for next level 9.
        Assert.Equal(100 + 100 * 2 * 8, doubled.GetCurrentPower());
        Assert.Equal(100 + 100 * 4 * 9, doubled.GetNextPower());
        Assert.Equal(100 + 100 * 4 * 10, doubled.GetMaxPower()); // the max level's own multiplier
        Assert.False(doubled.IsCompleted);
        // One increase from level 8 completes the item.
        doubled.IncreaseLevel();
        Assert.True(doubled.IsCompleted);
    }
}
