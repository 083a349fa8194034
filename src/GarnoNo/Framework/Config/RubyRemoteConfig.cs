/*
 * Reads ad-pacing and gameplay settings from Firebase Remote Config, with local fallbacks.
 * StartFirebase checks that the Firebase dependencies are available, registers defaults, and then
 * starts an asynchronous fetch; when the fetch ends, its continuation activates the fetched values
 * on the caller's synchronization context. The getters query Firebase only after the defaults have
 * been registered. Before that, or when the dependencies are missing, they return hard-coded
 * values that match those defaults.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace GarnoNo.Framework.Config
{
    public class RubyRemoteConfig
    {
        private const int kMaxLogSize = 16382;
        /// <summary>
        /// Set only by SetDefaults, so it becomes true only on the path where dependencies are
        /// available; the getters use it to decide whether Firebase may be queried.
        /// </summary>
        protected bool isFirebaseInitialized = false;
        private string logText = "";

        public RubyRemoteConfig()
        {
        }

        public void StartFirebase()
        {
            Firebase.DependencyStatus dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                SetDefaults();
                FetchDataAsync();
            }
            else
            {
                Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        }

        public void SetAnalyticsConsent(bool isConsent)
        {
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(isConsent);
        }

        // Start a fetch request.
        Task FetchDataAsync()
        {
            // Values fetched earlier are reused from the cache for up to three hours before the
            // server is asked again.
            Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(3));
            // The continuation is scheduled on the current synchronization context, so
            // FetchComplete runs on the thread that called StartFirebase.
            return fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
        }
        void SetDefaults()
        {
            // Remote Config returns these values until a fetch is activated; they match the
            // fallback values in the getters below.
            Dictionary<string, object> defaults = new Dictionary<string, object>();
            defaults.Add("ads_interval", 25);
            defaults.Add("max_games_between_ads", 3);
            defaults.Add("pinata_gameplay", 1);
            defaults.Add("max_seconds_for_first_ad", 10);

            FirebaseRemoteConfig.SetDefaults(defaults);

            isFirebaseInitialized = true;
        }

        void FetchComplete(Task fetchTask)
        {
            // Fetched values become visible to GetValue only after activation; this runs whatever
            // state the fetch task ended in.
            FirebaseRemoteConfig.ActivateFetched();
            Debug.Log("Firebase Fetch Complete ads Interval : " + GetAdsInterval());
        }

        #region PUBLIC_FUNCTIONS
        public int GetAdsInterval()
        {
            // The long is narrowed to int by an unchecked cast, so an out-of-range value such as
            // 4294967301 (2^32 + 5) would come back as 5; the fallback of 25 matches the
            // registered default.
            long val = isFirebaseInitialized ? FirebaseRemoteConfig.GetValue("ads_interval").LongValue : 25;
            return (int)val;
        }

        public int GetPinataGameplay()
        {
            long val = isFirebaseInitialized ? FirebaseRemoteConfig.GetValue("pinata_gameplay").LongValue : 1;
            return (int)val;
        }

        public int GetMaxGamesBetweenAds()
        {
            long val = isFirebaseInitialized ? FirebaseRemoteConfig.GetValue("max_games_between_ads").LongValue : 3;
            return (int)val;
        }

        public int GetMaxSecondsForFirstAd()
        {
            long val = isFirebaseInitialized ? FirebaseRemoteConfig.GetValue("max_seconds_for_first_ad").LongValue : 10;
            return (int)val;
        }
        #endregion
    }
}
