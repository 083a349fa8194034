/*
 * Stores a premium flag in PlayerPrefs and tells AdService the first time it is turned on.
 */
using UnityEngine;

namespace GarnoNo.Framework.IAP
{
    internal static class RubyPremium
    {
        private const string TAG = "ElteFen";
        private const string PrefsPremium = "ElteFen.Premium";

        /// <summary>
        ///     Enables the premium version of the game.
        /// </summary>
        public static void EnablePremium()
        {
            if (IsPremium)
            {
                RubyLog.LogE(TAG,
                    "User is already premium, you should not be calling this method more than once, when the user bought your NO ADS in-app product");
                // A repeat call logs an error and returns without notifying AdService again.
                return;
            }

            RubyLog.Log(TAG, "User is now PREMIUM!");

            PlayerPrefs.SetInt(PrefsPremium, 1);
            
            RubyServices.GetService<Ads.AdService>().EnablePremium();
        }

        /// <summary>
        /// Read from PlayerPrefs on each access. A missing key reads as 0, so premium is off by
        /// default.
        /// </summary>
        public static bool IsPremium => PlayerPrefs.GetInt(PrefsPremium) == 1;
    }
}
