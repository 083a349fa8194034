/*
 * Base analytics service whose default hooks log ad and custom events to Facebook, each behind
 * ElteFen.HasAnalyticsConsent, and which keeps a lasting count of games started in PlayerPrefs.
 * Subclasses override the virtual hooks and call base to keep this behaviour. Init starts the
 * Facebook SDK that the logging hooks use, and OnApplicationPause keeps the SDK activation current
 * across app resumes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GarnoNo.Framework.Analytics
{
    public abstract class RubyAnalytics
    {
        protected const string PrefsGameCount = "ElteFen_GameCount";

        internal virtual void Init(bool consent)
        {
            FacebookWrapper.Init();
        }

        internal virtual void OnGameStarted()
        {
            // The count starts from 0 when the key is missing, so the first game stores 1; it is
            // written on every start, whatever the consent.
            PlayerPrefs.SetInt(PrefsGameCount, PlayerPrefs.GetInt(PrefsGameCount, 0) + 1);
        }

        internal virtual void OnGameFinished(bool levelComplete, float score, Dictionary<string, object> eventProperties)
        {
        }

        internal virtual void OnInterstitialShown()
        {
            if (!ElteFen.HasAnalyticsConsent())
                return;

            FacebookWrapper.LogAppEvent("interstitial_shown");
        }

        internal virtual void OnRewardedShown()
        {
            if (!ElteFen.HasAnalyticsConsent())
                return;

            FacebookWrapper.LogAppEvent("rewarded_shown");
        }
        
        internal virtual void OnRewardedComplete()
        {
            if (!ElteFen.HasAnalyticsConsent())
                return;

            FacebookWrapper.LogAppEvent("rewarded_complete");
        }

        internal virtual void TrackCustomEvent(string eventName, Dictionary<string, object> eventProperties)
        {
            if (!ElteFen.HasAnalyticsConsent())
                return;

            FacebookWrapper.LogAppEvent(eventName);
        }

        internal virtual void TrackPurchase(string eventName, Product product, float productPriceInUSD)
        {
        }

        /// <summary>
        /// Passed on to FacebookWrapper so the SDK activates again when the app resumes.
        /// </summary>
        internal virtual void OnApplicationPause(bool paused)
        {
            FacebookWrapper.ApplicationPaused(paused);
        }

        internal virtual void SetConsent(bool hasConsent)
        {
        }
    }
}
