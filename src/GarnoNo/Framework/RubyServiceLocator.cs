/*
 * Creates one instance of each framework service and registers it in RubyServices under the type
 * callers look it up by. The Adjust and Mopub implementations are registered under the base types
 * RubyAnalytics and AdService, so a lookup by a base type gets these instances.
 */
using GarnoNo.Framework.Ads;
using GarnoNo.Framework.Ads.Mopub;
using GarnoNo.Framework.IAP;
using UnityEngine;
using GarnoNo.Framework.Config;
using GarnoNo.Framework.GDPR;
using GarnoNo.Framework.Analytics;

namespace GarnoNo.Framework
{
    public static class RubyServiceLocator
    {
        public static void Locate(ElteFenSettings settings)
        {
            var iap = new RubyIAPService();
            // The test device id from the ad unit settings is passed to the Mopub handler when it
            // is built.
            var ads = new MopubHandler(settings.AdUnitDetails.TestDeviceId);
            var analytics = new AdjustAnalytics();
            var gdpr = new RubyGDPRService();
            var remoteConfig = new RubyRemoteConfig();

            // The type argument is the lookup key; the consent popup, for example, fetches
            // RubyGDPRService by that same type.
            RubyServices.AddService<AdService>(ads);
            RubyServices.AddService<RubyIAPService>(iap);
            RubyServices.AddService<RubyAnalytics>(analytics);
            RubyServices.AddService<RubyGDPRService>(gdpr);
            RubyServices.AddService<RubyRemoteConfig>(remoteConfig);
        }
    }
}
