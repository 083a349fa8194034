using UnityEngine;

namespace GarnoNo.Haptic
{
    /// <summary>
    /// Haptic feedback through the device's vibration, unless the player turned it off in the
    /// settings (kept in PlayerPrefs).
    /// </summary>
    public static class RubyHapticManager
    {
        private const string PrefsDisabled = "RubyHaptic.Disabled";

        public static bool IsDisabled
        {
            get { return PlayerPrefs.GetInt(PrefsDisabled, 0) == 1; }
            set { PlayerPrefs.SetInt(PrefsDisabled, value ? 1 : 0); }
        }

        /// <summary>
        /// The engine has one vibration, so every type gives the same feedback.
        /// </summary>
        public static void Haptic(HapticTypes type)
        {
            if (IsDisabled)
                return;

            Handheld.Vibrate();
        }
    }
}
