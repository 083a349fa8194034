using System;
using UnityEngine.iOS;

namespace GarnoNo
{
    /// <summary>
    /// Local notifications through the engine's notification services.
    /// </summary>
    public static class NotificationManager
    {
        /// <summary>
        /// Asks the player for permission to show notifications.
        /// </summary>
        public static void RegisterNotificationConsent()
        {
            NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
        }

        public static void ScheduleNotification(string title, string text, DateTime fireDate)
        {
            var notification = new LocalNotification();
            notification.alertTitle = title;
            notification.alertBody = text;
            notification.fireDate = fireDate;
            NotificationServices.ScheduleLocalNotification(notification);
        }

        /// <summary>
        /// Cancels the scheduled notifications and clears the delivered ones.
        /// </summary>
        public static void ClearAllNotifications()
        {
            NotificationServices.CancelAllLocalNotifications();
            NotificationServices.ClearLocalNotifications();
        }
    }
}
