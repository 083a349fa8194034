/*
 * Drives the menu through the test host and checks what shows on screen, in the log, in
 * PlayerPrefs and in the consent state. Each test launches a fresh app on chosen saved prefs with
 * Play.Start, clicks named objects, advances time with waits and ends with Play.NoErrors. The
 * consent tests run inside InGermany, which switches the current culture so the region lookup
 * reports DE and the consent dialog, banner and settings consent button appear, then restores the
 * culture even when an assertion throws. The other tests cover launch outside that region, the
 * menu's saved values and tap cooldown, and the settings toggles carried into the next launch.
 */
using System;
using System.Globalization;
using System.Linq;
using GarnoNo.Framework;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>Runs body as on a device set to a German locale (a GDPR region), the culture restored after.</summary>
    static void InGermany(Action body)
    {
        // The current culture is kept so finally can put it back. ClearCachedData is called after
        // each switch so the region lookup reads the new culture instead of cached data.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        culture.ClearCachedData();
        try
        {
            // Checked before body runs, so a locale switch with no effect fails here rather than
            // in every consent assertion.
            Assert.Equal("DE", PreciseLocale.GetRegion());
            body();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            culture.ClearCachedData();
        }
    }

    /// <summary>
    /// The consent banner moves these: with it the top bar sits at -70, and once it is gone the bar
    /// returns to 0 and the content's top rises by 70.
    /// </summary>
    static Vector2 TopBar => Program.Find("TopBar").GetComponent<RectTransform>().anchoredPosition;

    static float ContentTop => Program.Find("MenuContent").GetComponent<RectTransform>().offsetMax.y;

    [Fact]
    public void LaunchStartsEveryServiceOutsideGdpr()
    {
        Play.Start();
        var log = Play.Log.ToString();
        Assert.Contains("Firebase Fetch Complete ads Interval : 25", log);
        Assert.Contains("Purchase manager initialized", log);
        var products = GameAssets.Get<ElteFenSettings>("ElteFenSettings").Products;
        Assert.Equal(new[] { "$2.99", "$1.99", "$4.99" }, products.Select(p => ElteFen.GetLocalizedProductPriceString(p.ProductId)));
        Assert.Contains("[MoPub] InitializeSdk", log);
        Assert.Contains("[FB] Init", log);
        // Outside a GDPR region no dialog or banner appears and both consents read as granted
        // without asking.
        Assert.False(Play.Shows("IntroPage"));
        Assert.False(Play.Shows("ConsentBanner"));
        Assert.True(ElteFen.HasAdsConsent() && ElteFen.HasAnalyticsConsent());
        Play.NoErrors();
    }

    [Fact]
    public void ConsentDialogWalksItsPagesAndBannerReopensIt() => InGermany(() =>
    {
        Play.Start();
        Assert.True(Play.Shows("IntroPage"));
        Assert.Contains("Welcome to", Program.Show());
        // While the dialog is open the ad SDK is not initialized; it starts only once a choice is
        // made.
        Assert.DoesNotContain("[MoPub] InitializeSdk", Play.Log.ToString());
        Assert.True(Play.Shows("ConsentBanner"));
        Assert.Equal(-70f, TopBar.y);
        // Taken while the banner is up, so the end of the test can check the content grows back by
        // exactly the banner's 70.
        var shrunkTop = ContentTop;

        Play.Click("IntroNextButton");
        Play.Run("wait 0.5");
        Assert.True(Play.Shows("DetailPage") && !Play.Shows("IntroPage"));
        Play.Click("DetailNextButton");
        Play.Run("wait 0.5");
        Assert.Contains("[AdsToggle off]", Program.Show());
        Assert.Contains("[AnalyticsToggle off]", Program.Show());
        Play.Click("PrivacyLink");
        Assert.Equal("http://studio-one.example/privacypolicy.html", InAppBrowser.OpenedUrls[^1]);

        // Accepting with only ads on leads to the warning page. Fix returns to settings with ads
        // still on, and accepting again then I Understand keeps the partial choice.
        Play.Click("AdsToggle");
        Play.Click("SettingsAcceptButton");
        Play.Run("wait 0.5");
        Assert.True(Play.Shows("WarningPage"));
        Play.Click("WarningFixButton");
        Play.Run("wait 0.5");
        Assert.True(Play.Shows("SettingsPage"));
        Assert.Contains("[AdsToggle on]", Program.Show());
        Play.Click("SettingsAcceptButton");
        Play.Run("wait 0.5");
        Play.Click("WarningIUnderstandButton");
        Play.Run("wait 0.5");
        Assert.False(Play.Shows("WarningPage"));
        Assert.Contains("[MoPub] InitializeSdk", Play.Log.ToString());
        // The partial choice is stored as ads 1 and analytics 0, and ShouldAskForConsent 0 stops
        // the next launch from asking again.
        Assert.Equal((1, 0, 0), (PlayerPrefs.GetInt("AdsConsent"), PlayerPrefs.GetInt("AnalyticsConsent"), PlayerPrefs.GetInt("ShouldAskForConsent")));

        // The banner stays while consent is partial and reopens the dialog at its settings page.
        Assert.True(Play.Shows("ConsentBanner"));
        // With consent still partial, the banner reopens the dialog straight at the settings page,
        // skipping the intro.
        Play.Click("ConsentBanner");
        Play.Run("wait 0.5");
        Assert.True(Play.Shows("SettingsPage") && !Play.Shows("IntroPage"));
        Play.Click("AnalyticsToggle");
        Play.Click("SettingsAcceptButton");
        Play.Run("wait 0.5");
        Assert.False(Play.Shows("SettingsPage"));
        Assert.False(Play.Shows("ConsentBanner"));
        Assert.Equal(0f, TopBar.y);
        Assert.Equal(shrunkTop + 70f, ContentTop);
        Assert.Equal(1, PlayerPrefs.GetInt("AnalyticsConsent"));

        // The settings group's consent button, shown in a GDPR region, opens the settings page too.
        Play.Click("SettingsButton");
        Play.Run("wait 0.5");
        // Reached through the settings group; the analytics toggle shows the consent accepted
        // earlier.
        Play.Click("ConsentButton");
        Play.Run("wait 0.5");
        Assert.Contains("[AnalyticsToggle on]", Program.Show());
        Play.NoErrors();
    });

    [Fact]
    public void ConsentRules() => InGermany(() =>
    {
        // A stored choice is reused: no dialog, the banner shows, ads start without consent.
        Play.Start(("ShouldAskForConsent", 0), ("AdsConsent", 0), ("AnalyticsConsent", 1));
        Assert.False(Play.Shows("IntroPage") || Play.Shows("SettingsPage"));
        Assert.True(Play.Shows("ConsentBanner"));
        Assert.Contains("[MoPub] InitializeSdk", Play.Log.ToString());
        // A stored refusal still starts the ad SDK, but consent is never granted to it.
        Assert.DoesNotContain("[MoPub] GrantConsent", Play.Log.ToString());
        Assert.False(ElteFen.HasAdsConsent());

        // OK on the intro page grants both; the next launch asks nothing.
        Play.Start();
        // OK on the intro page grants both consents at once, so the banner closes too.
        Play.Click("IntroOKButton");
        Play.Run("wait 0.5");
        Assert.False(Play.Shows("IntroPage") || Play.Shows("ConsentBanner"));
        Play.Start(("ShouldAskForConsent", 0), ("AdsConsent", 1), ("AnalyticsConsent", 1));
        Assert.False(Play.Shows("IntroPage") || Play.Shows("ConsentBanner"));
        Assert.True(ElteFen.IsGDPRApplicable());

        // The testing flag asks anywhere, even with full consent stored.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Leaving the GDPR culture shows that the testing flag alone makes the dialog ask.
        CultureInfo.CurrentCulture.ClearCachedData();
        var settings = GameAssets.Get<ElteFenSettings>("ElteFenSettings");
        // The settings asset is shared by later tests, so finally turns the flag off again even if
        // an assertion fails.
        settings.EnableTesting = true;
        try
        {
            Play.Start(("ShouldAskForConsent", 0), ("AdsConsent", 1), ("AnalyticsConsent", 1));
            Assert.True(Play.Shows("IntroPage"));
            Assert.True(ElteFen.IsGDPRApplicable());
        }
        finally
        {
            settings.EnableTesting = false;
        }
        Play.NoErrors();
    });

    [Fact]
    public void MenuShowsSavedDataAndPlayLoadsTheGame()
    {
        Play.Start(("CurrentLevel", 4), ("HeartCount", 3), ("Currency", "250"), ("HighScore", "1234"));
        var screen = Program.Show();
        // The saved level is counted from zero, so a stored 4 shows as LVL. 5.
        Assert.Contains("LVL. 5", screen);
        // The leading spaces and newline match each value as a whole line of the screen dump, so
        // 250 cannot match inside another number.
        Assert.Contains("  250\n", screen);
        Assert.Contains("  x3\n", screen);
        Assert.Contains("  1234\n", screen);

        Play.Click("StatsButton");
        Assert.Contains("Social.Authenticate", Play.Log.ToString());
        Assert.DoesNotContain("ShowLeaderboardUI", Play.Log.ToString());

        // The tap holds back the next one for 0.35 s.
        Play.Run("click PlayButton", "wait 0.25", "click PlayButton", "wait 0.1");
        // The number of "covered" log lines counts the taps the cooldown held back.
        Assert.Equal(2, Play.Log.ToString().Split("PlayButton is covered").Length - 1);
        Play.Click("PlayButton");
        Play.Run("wait 0.2");
        // Once the cooldown has passed the tap goes through: the loading text shows, then the
        // game's skip button replaces the menu.
        Assert.True(Play.Shows("LoadingText"));
        Play.Run("wait 1");
        Assert.False(Play.Shows("PlayButton"));
        Assert.True(Play.Shows("SkipButton"));
        Play.NoErrors();
    }

    [Fact]
    public void SettingsGroupTogglesAreSavedAndShown()
    {
        Play.Start();
        Assert.False(Play.Shows("SoundButton"));
        Play.Click("SettingsButton");
        Play.Run("wait 0.5");
        Assert.True(Play.Shows("SoundButton") && Play.Shows("HapticButton") && Play.Shows("RestorePurchasesButton"));
        // The consent button stays hidden outside a GDPR region.
        Assert.False(Play.Shows("ConsentButton"));

        Play.Click("SoundButton");
        // Each wait lets the previous tap's cooldown pass before the next click.
        Play.Run("wait 0.4");
        Play.Click("HapticButton");
        Assert.Contains("[SoundButton SoundOff]", Program.Show());
        Assert.Contains("[HapticButton HapticOff]", Program.Show());
        // Sound off mutes the whole app through the audio listener's volume.
        Assert.Equal(0f, AudioListener.volume);
        Play.Run("wait 0.4");
        Play.Click("RestorePurchasesButton");
        Assert.Contains("Restore purchases is not supported", Play.Log.ToString());

        Play.Run("wait 0.4");
        Play.Click("SettingsButton");
        Play.Run("wait 0.5");
        Assert.False(Play.Shows("SoundButton"));

        // Saved: the next launch starts muted with both icons off; turning sound on unmutes.
        Play.Start(("soundSetting", PlayerPrefs.GetInt("soundSetting")), ("RubyHaptic.Disabled", PlayerPrefs.GetInt("RubyHaptic.Disabled")));
        // The relaunch copies only the two saved prefs, showing both settings survive a restart.
        Assert.Equal(0f, AudioListener.volume);
        Play.Click("SettingsButton");
        Play.Run("wait 0.5");
        Assert.Contains("[HapticButton HapticOff]", Program.Show());
        Play.Click("SoundButton");
        Assert.Contains("[SoundButton SoundOn]", Program.Show());
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("soundSetting"));
        Play.NoErrors();
    }
}
