using System;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using GarnoNo.Framework.Ads;
using GarnoNo.Framework.Analytics;
using GarnoNo.Framework.Config;
using GarnoNo.Framework.GDPR;
using GarnoNo.Framework.IAP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Object = System.Object;

namespace GarnoNo.Framework
{
    /// <summary>
    /// ElteFen is the main class of the framework, it gathers all the features in a simple API that is easily accessible from anywhere in your code. 
    /// <br/>
    ///Prerequisites: Be sure that you have created an appropriate version of PlayersInstaller.cs, by correctly Initialise your <see cref="global::ElteFenSettings">ElteFenSettings</see> in your Unity Project
    /// </summary>
    public class ElteFen : MonoSingleton<ElteFen>
    {
#pragma warning disable 651
        /// <summary>
        /// Consent dialog template handed to the GDPR service in OnGameLoad.
        /// </summary>
        [SerializeField] private CustomConsentDialogPopup gdprPopupTemplate;
        [SerializeField] private ElteFenSettings iosSettings;
        [SerializeField] private ElteFenSettings androidSettings;

        /// <summary>
        /// Read-Only, Do not use to assign if you do not know what you are doing.
        /// </summary>
        public static Action OnInitializeSuccess;

        /// <summary>
        /// Read-Only, Do not use to assign if you do not know what you are doing.
        /// </summary>
        public static Action<InitializationFailureReason> OnInitializeFailure;

        /// <summary>
        /// Read-Only, Do not use to assign if you do not know what you are doing.
        /// </summary>
        public static Action<string, bool> OnPurchaseComplete;

        /// <summary>
        /// Read-Only, Do not use to assign if you do not know what you are doing.
        /// </summary>
        public static Action<string, PurchaseFailureReason> OnPurchaseFailure;

        /// <summary>
        /// Read-Only, Do not use to assign if you do not know what you are doing.
        /// </summary>
        public static Action<bool> OnRewardedAvailabilityChanged;

        /// <summary>
        /// Read-Only, Do not use to assign if you do not know what you are doing.
        /// </summary>
        public static Action<bool> OnInterstitialAvailabilityChanged;

        /// <summary>
        /// Fires when a banner has been loaded, parameter is the banner height,
        /// you can safely fallback on RGConstants.BannerHeight to be safe, 
        /// but the value in this event is also equal to that constant.
        /// </summary>
        public static Action<float> OnBannerLoaded;

        /// <summary>
        /// This event fires when the GDPR consent has changed, with an adsConsent bool, with whether ad consent was added or revoked, and an analyticsConsent bool, with whether analytics consent was added or revoked.
        /// This Event will fire multiple times depending on whether one, both, or neither permission was removed or revoked.
        /// </summary>
        public static Action<bool, bool> OnGDPRUpdate;

        /// <summary>
        /// Filled lazily by the properties below and kept for the rest of the session.
        /// </summary>
        private static RubyIAPService _iapService;
        private static AdService _adsService;
        private static RubyAnalytics _analyticsService;
        private static RubyGDPRService _gdprService;
        private static RubyRemoteConfig _remoteService;

        /// <summary>
        /// Set in Awake before the services are located. Start and OnGDPRResult read it.
        /// </summary>
        internal static ElteFenSettings Settings;

        /// <summary>
        /// Guards OnGameLoad so the consent flow and the first banner request run only once.
        /// </summary>
        private bool isStarted;

        private static RubyIAPService iapService
        {
            get { return _iapService ?? (_iapService = RubyServices.GetService<RubyIAPService>()); }
        }

        private static AdService adsService
        {
            get { return _adsService ?? (_adsService = RubyServices.GetService<AdService>()); }
        }
        
        private static RubyAnalytics analyticsService
        {
            get { return _analyticsService ?? (_analyticsService = RubyServices.GetService<RubyAnalytics>()); }
        }

        private static RubyGDPRService gdprService
        {
            get { return _gdprService ?? (_gdprService = RubyServices.GetService<RubyGDPRService>()); }
        }

        private static RubyRemoteConfig remoteService
        {
            get { return _remoteService ?? (_remoteService = RubyServices.GetService<RubyRemoteConfig>()); }
        }

        /// <summary>
        /// Order matters: settings must be assigned and services located before any service
        /// property is read, because those properties resolve through RubyServices.
        /// </summary>
        private void Awake()
        {
            // Sets up the singleton, which the code below reaches through Instance.
            base.Awake();
            
            GameAnalytics.Initialize();
            // Reports Application.version as the build for every platform.
            GameAnalytics.SetBuildAllPlatforms(Application.version);

            // Add necessary custom scripts for the framework, allows updating them
            Instance.gameObject.AddComponent<ExponentialBackoff>();

            // iPhone builds take iosSettings; every other platform takes androidSettings.
            Settings = Application.platform == RuntimePlatform.IPhonePlayer ? iosSettings : androidSettings;
            
            // Every service property below depends on this registration having run.
            RubyServiceLocator.Locate(Settings);

            //Rebind Obsolete Events
            iapService.OnInitializeSuccess += () =>
            {
                // These lambdas read the static events when they fire. Handlers added to the
                // static events after Awake are therefore still called.
                OnInitializeSuccess?.Invoke();
            };
            
            iapService.OnInitializeFailure += (reason) =>
            {
                OnInitializeFailure?.Invoke(reason);
            };

            iapService.OnPurchaseComplete += (productId, isRestored) =>
            {
                OnPurchaseComplete?.Invoke(productId, isRestored);
            };

            iapService.OnPurchaseFailure += (productId, reason) =>
            {
                OnPurchaseFailure?.Invoke(productId, reason);
            };

            adsService.OnRewardedAvailabilityChanged += (isLoaded) =>
            {
                OnRewardedAvailabilityChanged?.Invoke(isLoaded);
            };

            adsService.OnInterstitialAvailabilityChanged += (isLoaded) =>
            {
                OnInterstitialAvailabilityChanged?.Invoke(isLoaded);
            };

            adsService.OnBannerLoaded += (height) =>
            {
                OnBannerLoaded?.Invoke(height);
            };

            // Consent changes are forwarded to the static event and then applied to ads and remote
            // config.
            gdprService.OnGDPRUpdate += OnGDPRConsentUpdate;

            // Initialize firebase if not enabled
            remoteService.StartFirebase();
        }

        private void OnApplicationPause(bool paused)
        {
            analyticsService.OnApplicationPause(paused);
        }

        private void OnGDPRConsentUpdate(bool adsConsent, bool analyticsConsent)
        {
            // Subscribers such as the banner move and size handlers run before ads and remote
            // config get the new consent.
            OnGDPRUpdate?.Invoke(adsConsent, analyticsConsent);
            adsService.SetConsent(adsConsent);
            remoteService.SetAnalyticsConsent(analyticsConsent);
        }
        
#region Public API
        /// <summary>
        /// Call OnGameLoad once everything else is ready, after the internal framework dependency as<br/>
        /// - save game data<br/>
        /// - click button<br/>
        /// </summary>
        public static void OnGameLoad()
        {
            // Repeated calls are ignored.
            if(Instance.isStarted)
                return;

            Instance.isStarted = true;
            
            // Ads and analytics start only in OnGDPRResult, once the consent flow reports a
            // result.
            gdprService.Init(Instance.OnGDPRResult, Instance.gdprPopupTemplate);
            
            // Start the first ad ever to load MUCH MUCH faster.
            ShowBanner();
        }
        
        private void OnGDPRResult(bool adsConsent, bool analyticsConsent)
        {
            // The consent values received here are not passed on. Later changes arrive through
            // OnGDPRConsentUpdate.
            adsService.Init(Settings.AdUnitDetails);
            analyticsService.Init(true);
        }

        private void Start()
        {
            // Start runs after every Awake, so the services are located by now. IAP setup does not
            // wait for OnGameLoad or consent.
            iapService.Init(Settings.Products);
        }
#endregion
#region GDPR
        /// <summary>
        ///     Shows the consent popup.
        /// </summary>
        public static void ShowGDPRPopup()
        {
            gdprService.ShowConsentDialog(null);
        }

        /// <summary>
        ///     Returns weather the user has given consent for all.
        /// </summary>
        /// <returns></returns>
        public static bool HasGDPRConsent()
        {
            // True only with full consent. The banner handlers call this instead of using the
            // event arguments.
            return gdprService.HasFullConsent;
        }
        
        /// <summary>
        ///     Returns whether the user has given ad consent.
        /// </summary>
        /// <returns></returns>
        public static bool HasAdsConsent()
        {
            return gdprService.HasAdsConsent;
        }

        /// <summary>
        ///     Returns whether the user has given analytics consent.
        /// </summary>
        /// <returns></returns>
        public static bool HasAnalyticsConsent()
        {
            return gdprService.HasAnalyticsConsent;
        }

        /// <summary>
        /// Weather GDPR is active or not in the current session
        /// </summary>
        /// <returns></returns>
        public static bool IsGDPRApplicable()
        {
            return gdprService.IsGdprApplicable;
        }
#endregion
#region Analytics
        /// <summary>
        ///     Tracks the event of the game started.
        /// </summary>
        public static void OnGameStarted()
        {
            analyticsService.OnGameStarted();
        }

        /// <summary>
        ///     Tracks the event of the game finished.
        /// </summary>
        /// <param name="score">Score.</param>
        public static void OnGameFinished(float score)
        {
            // Treats the level as completed.
            OnGameFinished(true, score);
        }

        /// <summary>
        ///     Tracks the event of the game finished.
        /// </summary>
        /// <param name="levelComplete">Has the user completed the level?</param>
        /// <param name="score">Score.</param>
        public static void OnGameFinished(bool levelComplete, float score)
        {
            OnGameFinished(levelComplete, score, null);
        }

        /// <summary>
        ///     Tracks the event of the game finished.
        /// </summary>
        /// <param name="levelComplete">Has the user completed the level?</param>
        /// <param name="score">Score.</param>
        /// <param name="eventProperties">Additional parameters to send along the event completing the level.</param>
        public static void OnGameFinished(bool levelComplete, float score, Dictionary<string, Object> eventProperties)
        {
            analyticsService.OnGameFinished(levelComplete, score, eventProperties);
            // Each finished game is also counted by the ad service, after analytics has been told.
            adsService.OnGamePlayed();
        }

        /// <summary>
        /// Tracks a custom event by name and properties.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="eventProperties"></param>
        public static void TrackCustomEvent(string eventName, Dictionary<string, Object> eventProperties)
        {
            analyticsService.TrackCustomEvent(eventName, eventProperties);
        }
          
        /// <summary>
        /// Tracks a custom event by name only.
        /// </summary>
        /// <param name="eventName"></param>
        public static void TrackCustomEvent(string eventName)
        {
            TrackCustomEvent(eventName, null);
        }

        /// <summary>
        /// Tracks a purchase event by name and productId.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="productId"></param>
        public static void TrackPurchaseEvent(string eventName, string productId)
        {
            // GetProductWithId is evaluated first and needs the store to be initialized.
            // GetProductPriceInUSD then throws for ids not in Settings.Products.
            analyticsService.TrackPurchase(eventName, iapService.GetProductWithId(productId),
                iapService.GetProductPriceInUSD(productId));
        }
#endregion
#region IAP 
        /// <summary>
        ///     Enables the premium version of the game.
        /// </summary>
        public static void EnablePremium()
        {
            RubyPremium.EnablePremium();
        }

        /// <summary>
        ///     Returns whether the user has purchased remove ads or not.
        /// </summary>
        /// <returns></returns>
        public static bool IsPremium()
        {
            return RubyPremium.IsPremium;
        }

        /// <summary>
        ///     Safely retrieves the user's currency product price, that is, the price in the stores of the product with
        ///     productId<br/>
        ///     expressed with the local appropriate symbols. If the product is not found, it will return a valid US price as
        ///     fallback.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <returns>The user's currency product price.</returns>
        public static string GetLocalizedProductPriceString(string productId)
        {
            return iapService.GetLocalizedProductPriceString(productId);
        }

        /// <summary>
        ///     Safely retrieves the user's product price, that is, the price in the stores of the product with productId<br/>
        ///     in their own currency. If the product is not found, it will return a valid US price as fallback.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <returns>The user's product price.</returns>
        public static float GetLocalizedProductPrice(string productId)
        {
            return iapService.GetLocalizedProductPrice(productId);
        }

        /// <summary>
        ///     Safely retrieves the user's currency code. If the product is not found, it will return "USD" as a fallback.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <returns></returns>
        public static string GetLocalizedCurrencyCode(string productId)
        {
            return iapService.GetLocalizedCurrencyCode(productId);
        }

        /// <summary>
        ///     Restore purchases in the stores.
        /// </summary>
        public static void RestorePurchases()
        {
            // Does nothing outside iOS or before the store is initialized.
            iapService.RestorePurchases();
        }

        /// <summary>
        /// Buy a purchase that is initialised in the Purchases of ElteFen. <br />
        /// Check out the IAPService.cs Init() method to see the products initialised. <br />
        /// After the purchase completes, OnPurchaseComplete event will be fired depending on the situation.<br />
        /// The dialog may fail for other reasons, also fires OnPurchaseFailed event according to according to the reason.<br />
        /// </summary>
        /// <param name="productId">product ID</param>
        /// <returns>Void</returns>
        public static void Purchase(string productId)
        {
            // Before the store is initialized the id is queued and bought once it is ready. An id
            // unknown to the store throws.
            iapService.BuyProduct(productId);
        }
#endregion
#region Remote         
        /// <summary>
        /// Return the current gameplay.
        /// </summary>
        /// <returns>Pinata Gameplay</returns>
        public int GetPinataGameplay()
        {
            // Unlike the rest of the API this is an instance method, so call it through Instance.
            return remoteService.GetPinataGameplay();
        }
#endregion
#region Ads
        /// <summary>
        /// Shows an Interstitial Ad if the Interstitial Ad is ready. <br />
        /// Calls the action param when done. If Interstitial is not available, action is immediately called.
        /// </summary>
        /// <returns>Void</returns>
        public static void ShowInterstitial(Action onComplete = null)
        {
            adsService.ShowInterstitial(onComplete);
        }

        /// <summary>
        /// Decides whether there is a rewarded video ad available or not.
        /// </summary>
        /// <returns>Returns true if a rewarded video ad is ready.</returns>
        public static bool HasRewardedVideo()
        {
            return adsService.HasRewardedVideo();
        }

        /// <summary>
        /// Decides whether there is an interstitial ad available or not.
        /// </summary>
        /// <returns>Whether an interstitial ready or not.</returns>
        public static bool HasInterstitial()
        {
            return adsService.HasInterstitial();
        }

        /// <summary>
        /// Shows a rewarded dialog if the rewarded is ready. <br />
        /// If there is no rewarded ready, the onComplete action is called immediately and returns false in the onComplete action. <br/>
        /// Otherwise, it returns the result in the onComplete action.<br/>
        /// </summary>
        /// <returns>Void</returns>
        public static void ShowRewardedVideo(Action<bool> onComplete)
        {
            adsService.ShowRewarded(onComplete);
        }
        
        /// <summary>
        /// Triggers a banner ad to be shown, immediately hides it if already shown.<br/><br/>
        /// OnBannerLoaded event will be fired when a banner is loaded with its according height, and hidden when not loaded.
        /// </summary>
        public static void ShowBanner()
        {
            adsService.ShowBanner();
        }
#endregion
#region Internal
        /// <summary>
        /// Call a method after a duration.
        /// </summary>
        /// <param name="methodToCall"></param>
        /// <param name="duration"></param>
        internal static void InvokeAfter(Action methodToCall, float duration)
        {
            // Runs on the singleton, so the delay stops if that GameObject is disabled or
            // destroyed.
            Instance.StartCoroutine(Instance.InvokeAfterCoroutine(methodToCall, duration));
        }

        /// <summary>
        /// Coroutine method for the INvokeAfter method.
        /// </summary>
        /// <param name="methodToCall"></param>
        /// <param name="duration"></param>
        /// <returns>IEnumertor</returns>
        private IEnumerator InvokeAfterCoroutine(Action methodToCall, float duration)
        {
            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds the call back.
            yield return new WaitForSeconds(duration);
            methodToCall();
        }
#endregion
    }
}
