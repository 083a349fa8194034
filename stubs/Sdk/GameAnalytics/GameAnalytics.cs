// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): no backend; events are recorded and logged.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        /// <summary>What the game sent, one line per call.</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void Initialize()
        {
            Record("Initialize");
        }

        public static void SetBuildAllPlatforms(string build)
        {
            Record("SetBuildAllPlatforms " + build);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Record("NewProgressionEvent " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Record("NewProgressionEvent " + progressionStatus + " " + progression01 + " " + score);
        }

        private static void Record(string line)
        {
            Sent.Add(line);
            Debug.Log("[GameAnalytics] " + line);
        }
    }
}
