using System;

namespace GarnoNo.Framework.Ads
{
    /// <summary>
    /// Ad unit ids for one platform, kept in ElteFenSettings. TestDeviceId, when set, puts the ad
    /// network in test mode for that device.
    /// </summary>
    [Serializable]
    public class AdUnitDetails
    {
        public string TestDeviceId;
        public string InterstitialAdUnitId;
        public string RewardedAdUnitId;
        public string BannerAdUnitId;
    }
}
