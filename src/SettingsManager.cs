/*
 * Singleton that gives static access to the inspector-assigned game and notification settings
 * through its scene Instance.
 */
using UnityEngine;

public class SettingsManager : GarnoNo.MonoSingleton<SettingsManager>
{
  [SerializeField]
  GameSettings settings;

  [SerializeField]
  NotificationSettings notificationSettings;

  public static GameSettings Settings
  {
    get
    {
      return Instance.settings;
    }
  }

  public static NotificationSettings NotificationSettings
  {
    get
    {
      return Instance.notificationSettings;
    }
  }
}
