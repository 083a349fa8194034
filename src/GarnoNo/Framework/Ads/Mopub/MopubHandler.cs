/*
 * Init subscribes to the plugin's events once and starts the SDK; ads are requested only after
 * OnSdkInitialized, and each event handler then feeds availability events, analytics and the
 * pending Show callbacks. ShowInterstitial and ShowRewarded park their callback in a field until
 * the matching dismissed or closed event, and a non-null field blocks another show of that kind.
 * Interstitial pacing rests on three fields: OnGamePlayed advances the game count, and dismissal
 * resets it. Failed loads are retried, and successful loads reset the retry delay, through one
 * ExponentialBackoff keyed by ad unit id.
 */
using System;
using GarnoNo.Framework.Analytics;
using GarnoNo.Framework.Config;
using GarnoNo.Framework.IAP;
using UnityEngine;

namespace GarnoNo.Framework.Ads.Mopub
{
    /// <summary>
    /// Ads through the MoPub plugin: one unit of each kind (interstitial, rewarded, banner), so a
    /// plugin event concerns the one unit of its kind. Each ad is requested again after it is
    /// shown; a failed load is retried through ExponentialBackoff. Interstitials are paced by
    /// remote config and stop, like banners, once the player is premium.
    /// </summary>
    public class MopubHandler : AdService
    {
        private const string TAG = "MopubHandler";

        private readonly string testDeviceId;
        private AdUnitDetails units;
        private bool isInitialized;
        /// <summary>
        /// Remembers a ShowBanner call made before the SDK was ready, so OnSdkInitialized can
        /// request the banner then.
        /// </summary>
        private bool isBannerWanted;

        private int gamesSinceInterstitial;
        private float lastInterstitialTime;
        private bool hasShownInterstitial;
        /// <summary>
        /// Non-null while an interstitial is showing; the rewarded callback below plays the same
        /// role for rewarded videos.
        /// </summary>
        private Action interstitialCallback;
        private Action<bool> rewardedCallback;
        private bool isRewardEarned;

        public MopubHandler(string testDeviceId)
        {
            this.testDeviceId = testDeviceId;
        }

        private static RubyAnalytics analytics => RubyServices.GetService<RubyAnalytics>();
        private static RubyRemoteConfig remoteConfig => RubyServices.GetService<RubyRemoteConfig>();

        /// <summary>
        /// Null when ElteFen.Instance is missing; Retry and Loaded then do nothing, so a failed
        /// load is not requested again.
        /// </summary>
        private static ExponentialBackoff backoff
        {
            get
            {
                ElteFen elteFen = ElteFen.Instance;
                return elteFen != null ? elteFen.GetComponent<ExponentialBackoff>() : null;
            }
        }

        /// <summary>
        /// Starts the SDK once; the ads are requested when it reports initialized.
        /// </summary>
        public override void Init(AdUnitDetails adUnitDetails)
        {
            // A set units marks a finished Init; returning here keeps the handlers from being
            // subscribed twice, which would run each event twice.
            if (units != null)
                return;

            units = adUnitDetails;
            // Starts the first-ad clock at Init, so MaxSecondsForFirstAd counts from here until
            // the first interstitial is dismissed.
            lastInterstitialTime = Time.unscaledTime;
            if (!string.IsNullOrEmpty(testDeviceId))
                RubyLog.Log(TAG, "Test mode for device " + testDeviceId);

            MoPubManager.OnSdkInitializedEvent += OnSdkInitialized;
            MoPubManager.OnAdLoadedEvent += OnBannerLoadedEvent;
            MoPubManager.OnAdFailedEvent += OnBannerFailed;
            MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoaded;
            MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailed;
            MoPubManager.OnInterstitialShownEvent += OnInterstitialShown;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedLoaded;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedFailed;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedShown;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardReceived;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedClosed;

            MoPub.InitializeSdk(new MoPub.SdkConfiguration { AdUnitId = units.InterstitialAdUnitId });
            MoPub.LoadInterstitialPluginsForAdUnits(new[] { units.InterstitialAdUnitId });
            MoPub.LoadRewardedVideoPluginsForAdUnits(new[] { units.RewardedAdUnitId });
            MoPub.LoadBannerPluginsForAdUnits(new[] { units.BannerAdUnitId });
        }

        private void OnSdkInitialized(string adUnitId)
        {
            isInitialized = true;
            RequestInterstitial();
            RequestRewarded();
            if (isBannerWanted)
                RequestBanner();
        }

        public override void SetConsent(bool hasConsent)
        {
            if (hasConsent)
                MoPub.GrantConsent();
            else
                MoPub.RevokeConsent();
        }

        public override void OnGamePlayed()
        {
            gamesSinceInterstitial++;
        }

        public override bool HasInterstitial()
        {
            // isInitialized is checked first, so the plugin is not queried before the SDK reports
            // ready.
            return isInitialized && !RubyPremium.IsPremium && MoPub.IsInterstitialReady(units.InterstitialAdUnitId);
        }

        public override bool HasRewardedVideo()
        {
            return isInitialized && MoPub.HasRewardedVideo(units.RewardedAdUnitId);
        }

        /// <summary>
        /// An interstitial is due after a game once MaxGamesBetweenAds games were played or the ads
        /// interval has passed since the last one (before the first one: MaxSecondsForFirstAd).
        /// </summary>
        private bool IsInterstitialDue()
        {
            // Example with MaxSecondsForFirstAd 30 and MaxGamesBetweenAds 3, before any
            // interstitial: one game at 40 s after Init is due by time, one game at 20 s is not,
            // three games are due at any time. With zero games played it is never due.
            int wait = hasShownInterstitial ? remoteConfig.GetAdsInterval() : remoteConfig.GetMaxSecondsForFirstAd();
            return gamesSinceInterstitial > 0 && (gamesSinceInterstitial >= remoteConfig.GetMaxGamesBetweenAds() ||
                                                  Time.unscaledTime - lastInterstitialTime >= wait);
        }

        public override void ShowInterstitial(Action onComplete)
        {
            // Every refused case calls onComplete synchronously, so callers can continue the same
            // way whether or not an ad appears.
            if (interstitialCallback != null || !HasInterstitial() || !IsInterstitialDue())
            {
                onComplete?.Invoke();
                return;
            }

            // A no-op replaces a null callback so the field still marks a pending show and blocks
            // overlapping calls.
            interstitialCallback = onComplete ?? (() => { });
            MoPub.ShowInterstitialAd(units.InterstitialAdUnitId);
        }

        public override void ShowRewarded(Action<bool> onComplete)
        {
            if (rewardedCallback != null || !HasRewardedVideo())
            {
                onComplete?.Invoke(false);
                return;
            }

            rewardedCallback = onComplete ?? (result => { });
            // Cleared per show; only OnRewardReceived sets it, so a video closed without that
            // event reports false.
            isRewardEarned = false;
            MoPub.ShowRewardedVideo(units.RewardedAdUnitId);
        }

        public override void ShowBanner()
        {
            isBannerWanted = true;
            if (isInitialized)
                RequestBanner();
        }

        public override void EnablePremium()
        {
            // Tells listeners no interstitial is available. Without initialization no banner is
            // destroyed, and RequestBanner's premium check then keeps new ones from loading.
            RaiseInterstitialAvailabilityChanged(false);
            if (isInitialized)
                MoPub.DestroyBanner(units.BannerAdUnitId);
        }

        private void RequestInterstitial()
        {
            if (!RubyPremium.IsPremium)
                MoPub.RequestInterstitialAd(units.InterstitialAdUnitId);
        }

        private void RequestRewarded()
        {
            MoPub.RequestRewardedVideo(units.RewardedAdUnitId);
        }

        private void RequestBanner()
        {
            if (!RubyPremium.IsPremium)
                MoPub.RequestBanner(units.BannerAdUnitId, MoPub.AdPosition.BottomCenter);
        }

        private void Retry(string adUnitId, Action load)
        {
            // The key is the ad unit id, so each ad kind counts its own failures and delay.
            ExponentialBackoff retrier = backoff;
            if (retrier != null)
                retrier.Retry(adUnitId, load);
        }

        private void Loaded(string adUnitId)
        {
            ExponentialBackoff retrier = backoff;
            if (retrier != null)
                retrier.Reset(adUnitId);
        }

        private void OnBannerLoadedEvent(string adUnitId, float height)
        {
            Loaded(adUnitId);
            // A banner that finishes loading after the player became premium is destroyed instead
            // of being reported.
            if (RubyPremium.IsPremium)
                MoPub.DestroyBanner(adUnitId);
            else
                RaiseBannerLoaded(height);
        }

        private void OnBannerFailed(string adUnitId, string error)
        {
            Retry(adUnitId, RequestBanner);
        }

        private void OnInterstitialLoaded(string adUnitId)
        {
            Loaded(adUnitId);
            RaiseInterstitialAvailabilityChanged(true);
        }

        private void OnInterstitialFailed(string adUnitId, string error)
        {
            RaiseInterstitialAvailabilityChanged(false);
            Retry(adUnitId, RequestInterstitial);
        }

        private void OnInterstitialShown(string adUnitId)
        {
            RaiseInterstitialAvailabilityChanged(false);
            analytics.OnInterstitialShown();
        }

        private void OnInterstitialDismissed(string adUnitId)
        {
            // Pacing restarts at dismissal, so the next interval counts from when the player is
            // back in the game.
            hasShownInterstitial = true;
            gamesSinceInterstitial = 0;
            lastInterstitialTime = Time.unscaledTime;
            RequestInterstitial();
            // The field is cleared before the callback runs, so a ShowInterstitial made from
            // inside the callback is not refused as pending.
            Action callback = interstitialCallback;
            interstitialCallback = null;
            callback?.Invoke();
        }

        private void OnRewardedLoaded(string adUnitId)
        {
            Loaded(adUnitId);
            RaiseRewardedAvailabilityChanged(true);
        }

        private void OnRewardedFailed(string adUnitId, string error)
        {
            RaiseRewardedAvailabilityChanged(false);
            Retry(adUnitId, RequestRewarded);
        }

        private void OnRewardedShown(string adUnitId)
        {
            RaiseRewardedAvailabilityChanged(false);
            analytics.OnRewardedShown();
        }

        private void OnRewardReceived(string adUnitId, string label, float amount)
        {
            isRewardEarned = true;
            analytics.OnRewardedComplete();
        }

        private void OnRewardedClosed(string adUnitId)
        {
            // A new video is requested before the callback runs, so one can be loading by the next
            // offer.
            RequestRewarded();
            // As with interstitials, clearing first lets the callback start another rewarded show.
            Action<bool> callback = rewardedCallback;
            rewardedCallback = null;
            callback?.Invoke(isRewardEarned);
        }
    }
}
