// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): no backend; events are logged.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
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
            Debug.Log("[GameAnalytics] " + line);
        }
    }
}
