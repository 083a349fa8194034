/*
 * Static wrapper around the Facebook SDK: it initialises the SDK, reports app activation at start
 * and on each resume, and passes named app events through.
 */
using UnityEngine;
using Facebook.Unity;

namespace GarnoNo.Framework.Analytics
{
    public class FacebookWrapper
    {
        private static string TAG = "FacebookWrapper";

        internal static void Init()
        {
            FB.Init(() => FB.ActivateApp());
        }

        internal static void ApplicationPaused(bool pauseStatus)
        {
            // Only a resume (pauseStatus false) counts; if the SDK has not finished initialising
            // yet, Init is retried with activation as its callback.
            if (!pauseStatus)
            {
                if (FB.IsInitialized)
                    FB.ActivateApp();
                else
                    FB.Init(() => FB.ActivateApp());
            }
        }

        internal static void LogAppEvent(string key)
        {
            FB.LogAppEvent(key);
        }
    }
}
