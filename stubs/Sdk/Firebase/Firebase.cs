// Stand-in for the Firebase Unity SDK (Firebase app, Firebase.Analytics, Firebase.RemoteConfig static API):
// no backend; analytics calls are logged, remote config answers from its defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public sealed class FirebaseApp
    {
        /// <summary>The stand-in needs no native services, so they are always available.</summary>
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            Debug.Log("[FirebaseAnalytics] SetAnalyticsCollectionEnabled " + enabled);
        }
    }
}

namespace Firebase.RemoteConfig
{
    /// <summary>A remote config value, kept as its string form like the SDK keeps it as bytes.</summary>
    public struct ConfigValue
    {
        private readonly string value;

        internal ConfigValue(string value)
        {
            this.value = value;
        }

        public long LongValue => string.IsNullOrEmpty(value) ? 0 : long.Parse(value, CultureInfo.InvariantCulture);
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

        /// <summary>Replaces every default, as the SDK does.</summary>
        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults.Clear();
            foreach (KeyValuePair<string, object> pair in values)
            {
                defaults[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>There is no server: the fetch completes at once with nothing new.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Debug.Log("[FirebaseRemoteConfig] FetchAsync " + cacheExpiration + ": no server, nothing fetched");
            return Task.CompletedTask;
        }

        /// <summary>Returns whether fetched values were activated: never, as nothing is fetched.</summary>
        public static bool ActivateFetched()
        {
            return false;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            defaults.TryGetValue(key, out value);
            return new ConfigValue(value);
        }
    }
}
