/*
 * Tracks when the next free spin becomes available and stores that moment in PlayerPrefs as an
 * invariant-culture date string. It also schedules notifications while the app is paused.
 * SetNextFreeSpinTime pushes the moment one cooldown ahead. The availability and countdown methods
 * parse it back and compare it with the local clock.
 */
using System;
using System.Globalization;
using GarnoNo;
using UnityEngine;

public class FreeSpinCountdownManager : MonoSingleton<FreeSpinCountdownManager>
{
    public bool WaitUntilCountDownResumed = true;

    public UnityEngine.Events.UnityAction OnFreeSpinUsed;

    const string nextFreeSpinAvailableAtKey = "Hitblocks.NextFreeSpinAvailableAt";

    private string NextFreeSpinAvailableAt
    {
        get
        {
            // A missing key reads as the current time, which makes a spin available.
            return PlayerPrefs.GetString(nextFreeSpinAvailableAtKey, DateTime.Now.ToString(CultureInfo.InvariantCulture));
        }
        set
        {
            PlayerPrefs.SetString(nextFreeSpinAvailableAtKey, value);
        }
    }

    void Start()
    {
        // Writing the read value back saves that default on first launch, so the first
        // availability time stays fixed.
        NextFreeSpinAvailableAt = NextFreeSpinAvailableAt;

        NotificationManager.ClearAllNotifications();
    }

    public void SetNextFreeSpinTime()
    {
        // Stored and parsed back in the invariant culture, so a change of the device's culture
        // reads the same time.
        NextFreeSpinAvailableAt = (DateTime.Now + TimeSpan.FromSeconds(SettingsManager.Settings.FreeSpinCooldown)).ToString(CultureInfo.InvariantCulture);
    }

    public bool IsFreeSpinAvailable()
    {
        return DateTime.Parse(NextFreeSpinAvailableAt, CultureInfo.InvariantCulture) <= DateTime.Now;
    }

    public TimeSpan TimeUntilFreeSpin()
    {
        return IsFreeSpinAvailable() ? TimeSpan.FromSeconds(0) : DateTime.Parse(NextFreeSpinAvailableAt, CultureInfo.InvariantCulture) - DateTime.Now;
    }

    public int TimeUntilFreeSpinAsSeconds()
    {
        // The cast drops the fraction, so 59.9 seconds remaining reports 59.
        return IsFreeSpinAvailable() ? 0 : (int)(DateTime.Parse(NextFreeSpinAvailableAt, CultureInfo.InvariantCulture) - DateTime.Now).TotalSeconds;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            string title = SettingsManager.NotificationSettings.GetDailyNotificationTitle();
            string description = SettingsManager.NotificationSettings.GetDailyDescription();
            NotificationManager.ScheduleNotification(title, description, DateTime.Parse(NextFreeSpinAvailableAt, CultureInfo.InvariantCulture));

            SettingsManager.NotificationSettings.Initialize();

            for (int i = 0; i < 3; i++)
            {
                title = SettingsManager.NotificationSettings.GetTitle();
                description = SettingsManager.NotificationSettings.GetDescription();
                // For i = 0, 1 and 2 the offset is 24, 72 and 120 hours from now.
                NotificationManager.ScheduleNotification(title, description, DateTime.UtcNow.AddSeconds((2 * i + 1) * 24 * 3600));
            }
        }
        else
        {
            // Resuming removes the pending notifications, so each pause schedules a fresh set.
            NotificationManager.ClearAllNotifications();
        }
    }
}
