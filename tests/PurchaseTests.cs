/*
 * Drives the in-app purchase flow through the purchase popup, the IAP service's store listener and
 * ElteFen's purchase callbacks. Products are read by index from the ElteFenSettings asset.
 * Completions are injected by calling ElteFen.OnPurchaseComplete directly, and its second argument
 * decides whether the purchase is verified, which the log shows as one "VerifyPurchaseAndroid"
 * line per id. State is checked through the screen text from Program.Show and through log counts
 * since the last Start.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using GarnoNo.Framework;
using GarnoNo.Framework.IAP;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests
{
    // The three products of the ElteFenSettings asset, in its order: No Ads, Hearts 10, the premium pack.
    static readonly string NoAds = Product(0), Hearts = Product(1), Pack = Product(2);

    static string Product(int i) => GameAssets.Get<ElteFenSettings>("ElteFenSettings").Products[i].ProductId;

    static string Screen => Program.Show();

    /// <summary>
    /// Escaped because texts such as "[Purchase Failure]" would otherwise be read as a regex
    /// character class.
    /// </summary>
    static int Count(string text) => Regex.Matches(Play.Log.ToString(), Regex.Escape(text)).Count;

    /// <summary>A fresh app with the purchase popup open.</summary>
    static void OpenStore()
    {
        // Invariant culture so the default USD prices format as "$2.99" on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Play.Start();
        Play.Click("IapMarketButton");
    }

    [Fact]
    public void DeclinedPurchaseLeavesNothingGranted()
    {
        OpenStore();
        var loadingShown = 0;
        var failure = ElteFen.OnPurchaseFailure;
        // Wraps the game's own failure handler to sample the screen at the moment each failure
        // arrives, then forwards so the game's handling still runs.
        ElteFen.OnPurchaseFailure = (id, reason) =>
        {
            loadingShown += Screen.Contains("Loading...") ? 1 : 0;
            failure(id, reason);
        };
        foreach (var button in new[] { "NoAdsButton", "Hearts10Button", "PremiumBuyButton" })
        {
            Play.Click(button);
        }
        Play.Run("wait 1");

        // Each of the three clicks showed the loading popup until its failure arrived, and after 1
        // s none is left.
        Assert.Equal(3, loadingShown);
        Assert.DoesNotContain("Loading...", Screen);
        Assert.Equal(3, Count("[Purchase Failure]"));
        Assert.Contains("player: level 1, currency 0, hearts 0,", Screen);
        Assert.Contains("[NoAdsButton]", Screen);
        Assert.Contains("[RemoveAdsButton]", Screen);
        Assert.DoesNotContain("PURCHASED", Screen);
        Assert.False(ElteFen.IsPremium());
        Assert.True(ElteFen.HasInterstitial());
        Play.NoErrors();
    }

    [Fact]
    public void CompletedNoAdsMakesThePlayerPremium()
    {
        OpenStore();
        Assert.True(ElteFen.HasInterstitial());
        Play.Click("NoAdsButton");
        // False as the second argument makes this a verified purchase; Host.Step lets the popup
        // refresh its buttons.
        ElteFen.OnPurchaseComplete(NoAds, false);
        Host.Step();

        Assert.Contains("[NoAdsButton -]", Screen);
        Assert.Contains("PURCHASED", Screen);
        Assert.Contains("[RemoveAdsButton -]", Screen);
        Assert.Contains("[Hearts10Button]", Screen);
        Assert.True(ElteFen.IsPremium());
        Assert.False(ElteFen.HasInterstitial());
        Assert.Equal(1, Count("DestroyBanner banner-test"));
        ElteFen.ShowBanner();
        Play.Run("wait 1");
        // After premium, ShowBanner sends no new request, so the only RequestBanner is the one
        // from startup.
        Assert.Equal(1, Count("RequestBanner"));
        Assert.Equal(1, Count("VerifyPurchaseAndroid " + NoAds));
        Play.NoErrors();
    }

    [Fact]
    public void GetRubiesPlaysARewardedAdAndAdds75()
    {
        OpenStore();
        Play.Click("RubyButton");
        Play.Run("wait 1");
        Assert.Equal(1, Count("ShowRewardedVideo rewarded-test"));
        // A completed rewarded video adds 75 rubies to a starting balance of 0.
        Assert.Contains("player: level 1, currency 75,", Screen);
        Play.NoErrors();
    }

    [Fact]
    public void LoadingPopupClosesByItselfAfter30Seconds()
    {
        OpenStore();
        // With no failure handler the purchase never resolves, so only the popup's own 30 s
        // timeout can close it: still open at 29 s, gone by 30.1 s.
        ElteFen.OnPurchaseFailure = null; // the store never answers
        Play.Click("Hearts10Button");
        Play.Run("wait 29");
        Assert.Contains("Loading...", Screen);
        Play.Run("wait 1.1");
        Assert.DoesNotContain("Loading...", Screen);
        Assert.Contains("hearts 0,", Screen);
    }

    /// <summary>A store of the test's own that gives a localized price for the premium pack only.</summary>
    class EuroStore : IStoreController
    {
        /// <summary>
        /// ProductCollection has no public constructor, so it is built through reflection. No Ads
        /// gets empty metadata, the pack gets a euro price, and Hearts is left out.
        /// </summary>
        public ProductCollection products { get; } = (ProductCollection)Activator.CreateInstance(typeof(ProductCollection),
            BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new[]
            {
                new Product(new ProductDefinition(NoAds, ProductType.NonConsumable), new ProductMetadata("", "", 0m)),
                new Product(new ProductDefinition(Pack, ProductType.NonConsumable), new ProductMetadata("4,49 €", "EUR", 4.49m)),
            } }, null);

        /// <summary>
        /// The test never buys through this store.
        /// </summary>
        public void InitiatePurchase(Product product) => throw new NotSupportedException();
    }

    [Fact]
    public void PricesFallBackToTheUsdPriceWhereTheStoreGivesNone()
    {
        OpenStore();
        Assert.Contains("$2.99", Screen);
        Assert.Contains("$1.99", Screen);
        Assert.Contains("$4.99", Screen);
        // The struck-through full price is shown with the same currency symbol as the pack's
        // price.
        Assert.Contains("$<s>18.46", Screen);

        Play.Start();
        var iap = RubyServices.GetService<RubyIAPService>();
        // The service's private listener is fetched so the test can report a store initialization
        // the way the purchasing library would.
        var listener = (IStoreListener)typeof(RubyIAPService).GetField("storeListener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(iap);
        listener.OnInitialized(new EuroStore(), null);
        Play.Click("IapMarketButton");
        Assert.Contains("4,49 €", Screen);
        Assert.Contains("€<s>16.61", Screen);
        // No Ads, whose store price is empty, and Hearts, which this store lacks, keep their USD
        // prices.
        Assert.Contains("$2.99", Screen);
        Assert.Contains("$1.99", Screen);
        Play.NoErrors();
    }

    [Fact]
    public void PremiumPackGrantsOnce()
    {
        OpenStore();
        Play.Click("CloseButton");
        Play.Run("wait 0.4");
        Play.Click("ShopButton");
        Assert.Contains("[PremiumButton]", Screen);
        ElteFen.OnPurchaseComplete(Pack, false);
        // The pack completes twice and No Ads once more, but the pack's rubies and hearts are
        // granted once; only the first call, with false, is verified.
        ElteFen.OnPurchaseComplete(Pack, true);
        ElteFen.OnPurchaseComplete(NoAds, true);
        Play.Run("wait 2");

        // The pack grants 1000 rubies and 20 hearts, unlocks the premium ball (its cell now shows
        // SelectButton) and makes the player premium.
        Assert.Contains("player: level 1, currency 1000, hearts 20,", Screen);
        Assert.DoesNotContain("[PremiumButton]", Screen);
        Assert.Contains("[SelectButton]", Screen);
        Assert.Contains("[RemoveAdsButton -]", Screen);
        Assert.True(ElteFen.IsPremium());
        Assert.Equal(1, Count("VerifyPurchaseAndroid " + Pack));
        Assert.Equal(0, Count("VerifyPurchaseAndroid " + NoAds));
        Play.Click("CloseButton");
        Play.Click("IapMarketButton");
        Assert.Contains("[PremiumBuyButton -]", Screen);
        Assert.Contains("[NoAdsButton -]", Screen);
    }

    [Fact]
    public void Hearts10AddsTenEveryTimeAndOnlyFreshOnesAreTracked()
    {
        OpenStore();
        ElteFen.OnPurchaseComplete(Hearts, false);
        ElteFen.OnPurchaseComplete(Hearts, true);
        ElteFen.OnPurchaseComplete(Hearts, false);
        Host.Step();
        // Each completion adds 10 hearts, whatever its second argument (0 + 3 × 10 = 30), but only
        // the two calls with false are verified.
        Assert.Contains("x30", Screen);
        Assert.Contains("hearts 30,", Screen);
        Assert.Equal(2, Count("VerifyPurchaseAndroid " + Hearts));
        Assert.False(ElteFen.IsPremium());
        Play.NoErrors();
    }

    [Fact]
    public void UnknownProductIdIsRefused()
    {
        OpenStore();
        // An id that matches no product throws at once and grants nothing.
        var refused = Assert.Throws<Exception>(() => ElteFen.OnPurchaseComplete(NoAds + ".coins", false));
        Assert.Contains("Unknown IAP ID", refused.Message);
        Host.Step();
        Assert.Contains("player: level 1, currency 0, hearts 0,", Screen);
        Assert.False(ElteFen.IsPremium());
        Assert.DoesNotContain("PURCHASED", Screen);
    }
}
