// Stand-in for the Adjust Unity SDK (com.adjust.sdk) and its purchase verification SDK (com.adjust.sdk.purchase):
// no backend; what the game sends is recorded and logged, and no purchase is ever verified.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Production
    }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;

        /// <summary>
        /// allowSuppressLogLevel is ignored here, unlike the Adjust SDK, which uses it to allow the
        /// log level to be set to suppress.
        /// </summary>
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
        }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double? revenue;
        internal string currency;
        internal string transactionId;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        public void setTransactionId(string transactionId)
        {
            this.transactionId = transactionId;
        }
    }

    public static class Adjust
    {
        /// <summary>What the game sent, one line per call.</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void start(AdjustConfig adjustConfig)
        {
            Record("start " + adjustConfig.appToken + " " + adjustConfig.environment);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            string line = "trackEvent " + adjustEvent.eventToken;
            if (adjustEvent.revenue.HasValue) line += " revenue " + adjustEvent.revenue.Value + " " + adjustEvent.currency;
            if (adjustEvent.transactionId != null) line += " transaction " + adjustEvent.transactionId;
            Record(line);
        }

        internal static void Record(string line)
        {
            Sent.Add(line);
            Debug.Log("[Adjust] " + line);
        }
    }
}

namespace com.adjust.sdk.purchase
{
    public enum ADJPVerificationState
    {
        ADJPVerificationStatePassed,
        ADJPVerificationStateFailed
    }

    public class ADJPVerificationInfo
    {
        public ADJPVerificationState? VerificationState { get; set; }
    }

    public static class AdjustPurchase
    {
        /// <summary>
        /// There is no verification server, so every purchase answers as failed, in the next frame.
        /// </summary>
        public static void VerifyPurchaseAndroid(string itemSku, string itemToken, string developerPayload,
            Action<ADJPVerificationInfo> verificationInfoCallback, string sceneName = "AdjustPurchase")
        {
            // itemToken, developerPayload and sceneName are ignored in this stub, unlike the SDK,
            // which passes the token and payload on to be verified.
            com.adjust.sdk.Adjust.Record("VerifyPurchaseAndroid " + itemSku);
            ADJPVerificationInfo info = new ADJPVerificationInfo
            {
                VerificationState = ADJPVerificationState.ADJPVerificationStateFailed
            };
            Sdk.SdkLoop.Post(() => verificationInfoCallback(info));
        }
    }
}
