/*
 * Sends the game's analytics hooks to the Adjust SDK, on top of the shared behaviour in
 * RubyAnalytics. Most overrides first call the base method, which does the Facebook side, and then
 * send an Adjust event named by a fixed token. Every Adjust event goes through TrackAdjustEvent or
 * through the purchase verification callback, and both paths check ElteFen.HasAnalyticsConsent
 * before anything is sent. A purchase takes two steps: the receipt is sent for verification, and
 * revenue is recorded later, only if the asynchronous callback reports that verification passed.
 */
using com.adjust.sdk;
using com.adjust.sdk.purchase;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GarnoNo.Framework.Analytics
{
    internal class AdjustAnalytics : RubyAnalytics
    {
        internal override void Init(bool consent)
        {
            // The base call comes first, so the Facebook SDK is initialised before Adjust starts.
            base.Init(consent);

            string appToken = "YOUR_ADJUST_APP_TOKEN";

            AdjustEnvironment environment = AdjustEnvironment.Production;
            AdjustConfig config = new AdjustConfig(appToken, environment, true);
            // Adjust is started before the first event below is sent.
            Adjust.start(config);
            
            // Sent on every Init call, and still subject to the consent check inside
            // TrackAdjustEvent.
            TrackAdjustEvent("ykh2f3");
        }

        internal override void TrackCustomEvent(string eventName, Dictionary<string, object> eventProperties)
        {
            // The name is used directly as the Adjust event token, and the base Facebook logging
            // is not called here.
            TrackAdjustEvent(eventName);
        }

        internal override void OnInterstitialShown()
        {
            base.OnInterstitialShown();
            TrackAdjustEvent("7bkact");
        }

        internal override void OnRewardedComplete()
        {
            base.OnRewardedComplete();
            TrackAdjustEvent("dxh6q2");
        }
        internal override void OnRewardedShown()
        {
            base.OnRewardedShown();
            TrackAdjustEvent("os8smf");
        }

        internal override void TrackPurchase(string eventName, Product product, float productPriceInUSD)
        {
            // Without analytics consent, neither the base handling nor the verification request
            // runs.
            if (!ElteFen.HasAnalyticsConsent())
                return;

            base.TrackPurchase(eventName, product, productPriceInUSD);
            // The lambda captures the event name, the product and the USD price, so the
            // verification callback can build the revenue event after the store receipt has been
            // checked.
            AdjustPurchase.VerifyPurchaseAndroid(
            product.definition.id,
            product.receipt, // Google Play receipt
            "pixel-iap",
            (ADJPVerificationInfo verificationInfo) => { VerificationInfoDelegate(eventName, product, productPriceInUSD, verificationInfo); },
            "AdjustPurchase");
        }

        void VerificationInfoDelegate(string eventName, Product product, float productPriceInUSD, ADJPVerificationInfo verificationInfo)
        {
            // Any state other than passed drops the purchase, so no revenue event is sent.
            if (verificationInfo.VerificationState
                == ADJPVerificationState.ADJPVerificationStatePassed)
            {
                var iapEvent = new AdjustEvent(eventName);
                iapEvent.setRevenue(productPriceInUSD, "USD");
                // The store transaction id is attached, which ties the revenue event to that one
                // purchase.
                iapEvent.setTransactionId(product.transactionID);
                Adjust.trackEvent(iapEvent);
            }
        }

        /// <summary>
        /// Shared consent gate for every plain Adjust event in this class.
        /// </summary>
        void TrackAdjustEvent(string eventName)
        {
            if (!ElteFen.HasAnalyticsConsent())
                return;

            var adjustEvent = new AdjustEvent(eventName);
            Adjust.trackEvent(adjustEvent);
        }
    }
}
