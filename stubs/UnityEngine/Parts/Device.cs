// Stand-in for the Unity engine (UnityEngine, UnityEngine.iOS, UnityEngine.SocialPlatforms): device calls.
// Nothing reaches a device or a store: each call is logged; the leaderboard user is never signed in.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Logs what the game asked of the device.</summary>
    internal static class DeviceRecord
    {
        internal static void Add(string call)
        {
            Debug.Log("[Device] " + call);
        }
    }

    public static class Handheld
    {
        public static void Vibrate() => DeviceRecord.Add("Vibrate");
    }

    /// <summary>The platform's leaderboard service; this one never signs the user in.</summary>
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;

            public void Authenticate(Action<bool> callback)
            {
                DeviceRecord.Add("Social.Authenticate");
                callback?.Invoke(false);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            DeviceRecord.Add("Social.ReportScore " + board + " " + score);
            callback?.Invoke(false);
        }

        public static void ShowLeaderboardUI() => DeviceRecord.Add("Social.ShowLeaderboardUI");
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.iOS
{
    public static class Device
    {
        /// <summary>Asks the store for its rating prompt; true: the request was made (the store decides whether to show it).</summary>
        public static bool RequestStoreReview()
        {
            DeviceRecord.Add("RequestStoreReview");
            return true;
        }
    }

    [Flags]
    public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }

    public sealed class LocalNotification
    {
        private DateTime fire = DateTime.UtcNow;

        /// <summary>A point in time, as the engine keeps it: set in any kind (unspecified is local), read in local time.</summary>
        public DateTime fireDate { get => fire.ToLocalTime(); set => fire = value.ToUniversalTime(); }
        public string alertTitle;
        public string alertBody;
    }

    /// <summary>Local notifications: scheduled ones are kept until their time passes or they are cancelled.</summary>
    public static class NotificationServices
    {
        private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

        public static LocalNotification[] scheduledLocalNotifications
        {
            get { scheduled.RemoveAll(n => n.fireDate <= DateTime.Now); return scheduled.ToArray(); }
        }

        public static void RegisterForNotifications(NotificationType notificationTypes)
        {
            DeviceRecord.Add("RegisterForNotifications " + notificationTypes);
        }

        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            scheduled.Add(notification);
            DeviceRecord.Add("ScheduleLocalNotification " + notification.fireDate.ToString("yyyy-MM-dd HH:mm") + " " + notification.alertTitle + ": " + notification.alertBody);
        }

        public static void CancelAllLocalNotifications()
        {
            scheduled.Clear();
            DeviceRecord.Add("CancelAllLocalNotifications");
        }

        /// <summary>Clears the delivered ones (none are delivered here).</summary>
        public static void ClearLocalNotifications() => DeviceRecord.Add("ClearLocalNotifications");
    }
}
