using System;

namespace GarnoNo.Framework.Ads
{
    /// <summary>
    /// Base for ad network backends. ElteFen reaches the registered one through RubyServices and
    /// forwards its events.
    /// </summary>
    public abstract class AdService
    {
        public event Action<bool> OnRewardedAvailabilityChanged;
        public event Action<bool> OnInterstitialAvailabilityChanged;

        /// <summary>
        /// Fires with the banner height once a banner is loaded.
        /// </summary>
        public event Action<float> OnBannerLoaded;

        public abstract void Init(AdUnitDetails adUnitDetails);
        public abstract void SetConsent(bool hasConsent);

        /// <summary>
        /// Counts a finished game for interstitial pacing.
        /// </summary>
        public abstract void OnGamePlayed();

        /// <summary>
        /// Calls onComplete at once when no ad is shown, otherwise once the ad is dismissed.
        /// </summary>
        public abstract void ShowInterstitial(Action onComplete);
        public abstract bool HasInterstitial();
        public abstract bool HasRewardedVideo();

        /// <summary>
        /// Calls onComplete with whether the reward was earned; false at once when none is ready.
        /// </summary>
        public abstract void ShowRewarded(Action<bool> onComplete);
        public abstract void ShowBanner();

        /// <summary>
        /// Stops interstitials and banners for good.
        /// </summary>
        public abstract void EnablePremium();

        protected void RaiseRewardedAvailabilityChanged(bool isAvailable)
        {
            OnRewardedAvailabilityChanged?.Invoke(isAvailable);
        }

        protected void RaiseInterstitialAvailabilityChanged(bool isAvailable)
        {
            OnInterstitialAvailabilityChanged?.Invoke(isAvailable);
        }

        protected void RaiseBannerLoaded(float height)
        {
            OnBannerLoaded?.Invoke(height);
        }
    }
}
