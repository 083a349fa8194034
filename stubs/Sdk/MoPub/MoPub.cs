// Stand-in for the MoPub Unity plugin (MoPub, MoPubManager): no ad network. It answers as in test mode:
// every request fills, a shown rewarded ad pays out and closes, a shown interstitial is dismissed.
//
// API summary (real plugin names; every callback comes in a later frame of the engine loop, never inside the call):
//   MoPub.InitializeSdk(new MoPub.SdkConfiguration { AdUnitId = id }) -> MoPubManager.OnSdkInitializedEvent(adUnitId)
//   MoPub.LoadBannerPluginsForAdUnits(string[]), LoadInterstitialPluginsForAdUnits(string[]),
//   LoadRewardedVideoPluginsForAdUnits(string[])                   (bookkeeping only)
//   MoPub.RequestBanner(id, MoPub.AdPosition.BottomCenter)  -> OnAdLoadedEvent(id, 50f height)
//   MoPub.DestroyBanner(id)
//   MoPub.RequestInterstitialAd(id)  -> OnInterstitialLoadedEvent(id);  MoPub.IsInterstitialReady(id)
//   MoPub.ShowInterstitialAd(id)     -> OnInterstitialShownEvent(id), then OnInterstitialDismissedEvent(id)
//   MoPub.RequestRewardedVideo(id)   -> OnRewardedVideoLoadedEvent(id);  MoPub.HasRewardedVideo(id)
//   MoPub.ShowRewardedVideo(id)      -> OnRewardedVideoShownEvent(id), OnRewardedVideoReceivedRewardEvent(id, label, amount),
//                                       then OnRewardedVideoClosedEvent(id)
//   A shown ad is used up: request again for the next one. Showing with nothing loaded only logs a warning.
//   Failure events (OnAdFailedEvent, OnInterstitialFailedEvent, OnRewardedVideoFailedEvent: id, error) exist for
//   the handler's retry logic; the stand-in never raises them.
//   Consent: MoPub.GrantConsent(), MoPub.RevokeConsent()             (recorded only)
//   MoPub.Sent records every call, one line each.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
    public enum AdPosition
    {
        BottomCenter
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
    }

    /// <summary>What the game sent, one line per call.</summary>
    public static readonly List<string> Sent = new List<string>();

    public static void InitializeSdk(SdkConfiguration sdkConfiguration)
    {
        Record("InitializeSdk " + sdkConfiguration.AdUnitId);
        Sdk.SdkLoop.Post(() => MoPubManager.OnSdkInitializedEvent?.Invoke(sdkConfiguration.AdUnitId));
    }

    public static void LoadBannerPluginsForAdUnits(string[] bannerAdUnitIds)
    {
        Record("LoadBannerPluginsForAdUnits " + string.Join(",", bannerAdUnitIds));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] interstitialAdUnitIds)
    {
        Record("LoadInterstitialPluginsForAdUnits " + string.Join(",", interstitialAdUnitIds));
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] rewardedVideoAdUnitIds)
    {
        Record("LoadRewardedVideoPluginsForAdUnits " + string.Join(",", rewardedVideoAdUnitIds));
    }

    public static void GrantConsent()
    {
        Record("GrantConsent");
    }

    public static void RevokeConsent()
    {
        Record("RevokeConsent");
    }

    /// <summary>A standard 320x50 banner, 50 high.</summary>
    public static void RequestBanner(string adUnitId, AdPosition position)
    {
        Record("RequestBanner " + adUnitId + " " + position);
        Sdk.SdkLoop.Post(() => MoPubManager.OnAdLoadedEvent?.Invoke(adUnitId, 50f));
    }

    public static void DestroyBanner(string adUnitId)
    {
        Record("DestroyBanner " + adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId)
    {
        Record("RequestInterstitialAd " + adUnitId);
        Sdk.SdkLoop.Post(() =>
        {
            Sdk.SdkLoop.Set("MoPub.interstitial " + adUnitId, true);
            MoPubManager.OnInterstitialLoadedEvent?.Invoke(adUnitId);
        });
    }

    public static bool IsInterstitialReady(string adUnitId)
    {
        return Sdk.SdkLoop.Has("MoPub.interstitial " + adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Record("ShowInterstitialAd " + adUnitId);
        if (!Sdk.SdkLoop.Set("MoPub.interstitial " + adUnitId, false))
        {
            Debug.LogWarning("[MoPub] No interstitial loaded for " + adUnitId);
            return;
        }
        Sdk.SdkLoop.Post(() =>
        {
            MoPubManager.OnInterstitialShownEvent?.Invoke(adUnitId);
            Sdk.SdkLoop.Post(() => MoPubManager.OnInterstitialDismissedEvent?.Invoke(adUnitId));
        });
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        Record("RequestRewardedVideo " + adUnitId);
        Sdk.SdkLoop.Post(() =>
        {
            Sdk.SdkLoop.Set("MoPub.rewarded " + adUnitId, true);
            MoPubManager.OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
        });
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return Sdk.SdkLoop.Has("MoPub.rewarded " + adUnitId);
    }

    /// <summary>The test ad plays to the end; its reward is the SDK's unspecified one ("", 0).</summary>
    public static void ShowRewardedVideo(string adUnitId)
    {
        Record("ShowRewardedVideo " + adUnitId);
        if (!Sdk.SdkLoop.Set("MoPub.rewarded " + adUnitId, false))
        {
            Debug.LogWarning("[MoPub] No rewarded video loaded for " + adUnitId);
            return;
        }
        Sdk.SdkLoop.Post(() =>
        {
            MoPubManager.OnRewardedVideoShownEvent?.Invoke(adUnitId);
            Sdk.SdkLoop.Post(() =>
            {
                MoPubManager.OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "", 0f);
                Sdk.SdkLoop.Post(() => MoPubManager.OnRewardedVideoClosedEvent?.Invoke(adUnitId));
            });
        });
    }

    private static void Record(string line)
    {
        Sent.Add(line);
        Debug.Log("[MoPub] " + line);
    }
}

/// <summary>The plugin's callbacks, raised in the engine loop.</summary>
public static class MoPubManager
{
    public static Action<string> OnSdkInitializedEvent;
    public static Action<string, float> OnAdLoadedEvent;
    public static Action<string, string> OnAdFailedEvent;
    public static Action<string> OnInterstitialLoadedEvent;
    public static Action<string, string> OnInterstitialFailedEvent;
    public static Action<string> OnInterstitialShownEvent;
    public static Action<string> OnInterstitialDismissedEvent;
    public static Action<string> OnRewardedVideoLoadedEvent;
    public static Action<string, string> OnRewardedVideoFailedEvent;
    public static Action<string> OnRewardedVideoShownEvent;
    public static Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static Action<string> OnRewardedVideoClosedEvent;
}
