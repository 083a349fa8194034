// Stand-in for the Facebook SDK for Unity (Facebook.Unity): no backend; calls are logged.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized => Sdk.SdkLoop.Has("FB.initialized");

        /// <summary>Initialisation completes in the next frame of the loop, then calls back.</summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            Record("Init");
            Sdk.SdkLoop.Post(() =>
            {
                Sdk.SdkLoop.Set("FB.initialized", true);
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            Record("ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record("LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : ""));
        }

        private static void Record(string line)
        {
            Debug.Log("[FB] " + line);
        }
    }
}
