global using UserDataManager = GarnoNo.UserDataManager;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo
{
    /// <summary>
    /// The player's saved data. Every value lives in PlayerPrefs under its own name: read on get,
    /// written on set. (The global alias above lets the scripts that import no namespace use it.)
    /// </summary>
    public class UserDataManager : MonoSingleton<UserDataManager>
    {
        /// <summary>
        /// Raised by AddCurrency with the change (not the new total) and whether to show it at once.
        /// </summary>
        public UnityAction<double, bool> OnCurrencyUpdate;

        public int CurrentLevel
        {
            get { return PlayerPrefs.GetInt("CurrentLevel", 0); }
            set { PlayerPrefs.SetInt("CurrentLevel", value); }
        }

        /// <summary>
        /// -1 until a level has been started, so the first level counts as a new one.
        /// </summary>
        public int LastPlayedLevel
        {
            get { return PlayerPrefs.GetInt("LastPlayedLevel", -1); }
            set { PlayerPrefs.SetInt("LastPlayedLevel", value); }
        }

        /// <summary>
        /// The score carried from the levels completed in a row.
        /// </summary>
        public float LastScore
        {
            get { return (float)GetDouble("LastScore"); }
            set { SetDouble("LastScore", value); }
        }

        public float HighScore
        {
            get { return (float)GetDouble("HighScore"); }
            set { SetDouble("HighScore", value); }
        }

        public int HeartCount
        {
            get { return PlayerPrefs.GetInt("HeartCount", 0); }
            set { PlayerPrefs.SetInt("HeartCount", value); }
        }

        public double Currency
        {
            get { return GetDouble("Currency"); }
            set { SetDouble("Currency", value); }
        }

        /// <summary>
        /// -1 until the player picks one; the market then shows the default one as selected.
        /// </summary>
        public int SelectedBallID
        {
            get { return PlayerPrefs.GetInt("SelectedBallID", -1); }
            set { PlayerPrefs.SetInt("SelectedBallID", value); }
        }

        public int SelectedPatternID
        {
            get { return PlayerPrefs.GetInt("SelectedPatternID", -1); }
            set { PlayerPrefs.SetInt("SelectedPatternID", value); }
        }

        /// <summary>
        /// Balls added to the next level's count once.
        /// </summary>
        public int ExtraBalls
        {
            get { return PlayerPrefs.GetInt("ExtraBalls", 0); }
            set { PlayerPrefs.SetInt("ExtraBalls", value); }
        }

        /// <summary>
        /// The auto mode gauge; every change raises GameManager.OnAutoModePowerChange.
        /// </summary>
        public int AutoModePower
        {
            get { return PlayerPrefs.GetInt("AutoModePower", 0); }
            set
            {
                PlayerPrefs.SetInt("AutoModePower", value);
                GameManager gameManager = GameManager.Instance;
                if (gameManager != null) gameManager.OnAutoModePowerChange?.Invoke();
            }
        }

        public bool IsLevelOverride
        {
            get { return PlayerPrefs.GetInt("IsLevelOverride", 0) == 1; }
            set { PlayerPrefs.SetInt("IsLevelOverride", value ? 1 : 0); }
        }

        /// <summary>
        /// One-based level to play while IsLevelOverride is on.
        /// </summary>
        public int LevelOverride
        {
            get { return PlayerPrefs.GetInt("LevelOverride", 1); }
            set { PlayerPrefs.SetInt("LevelOverride", value); }
        }

        public bool IsBallAmountOverride
        {
            get { return PlayerPrefs.GetInt("IsBallAmountOverride", 0) == 1; }
            set { PlayerPrefs.SetInt("IsBallAmountOverride", value ? 1 : 0); }
        }

        public int BallAmountOverride
        {
            get { return PlayerPrefs.GetInt("BallAmountOverride", 0); }
            set { PlayerPrefs.SetInt("BallAmountOverride", value); }
        }

        public bool IsColorOverride
        {
            get { return PlayerPrefs.GetInt("IsColorOverride", 0) == 1; }
            set { PlayerPrefs.SetInt("IsColorOverride", value ? 1 : 0); }
        }

        /// <summary>
        /// The palette edited in the colour editor, saved as JSON; null when none is saved. Setting
        /// a palette turns IsColorOverride on, setting null turns it off.
        /// </summary>
        public ColorPalette ColorOverride
        {
            get
            {
                string json = PlayerPrefs.GetString("ColorOverride", string.Empty);
                return string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<ColorPalette>(json);
            }
            set
            {
                PlayerPrefs.SetString("ColorOverride", value == null ? string.Empty : JsonUtility.ToJson(value));
                IsColorOverride = value != null;
            }
        }

        public int ColorOverrideDropdownIndex
        {
            get { return PlayerPrefs.GetInt("ColorOverrideDropdownIndex", 0); }
            set { PlayerPrefs.SetInt("ColorOverrideDropdownIndex", value); }
        }

        /// <summary>
        /// Keeps score as the high score when it beats it; returns whether it did.
        /// </summary>
        public bool AddNewScore(int score)
        {
            if (score <= HighScore) return false;

            HighScore = score;
            return true;
        }

        /// <summary>
        /// Adds amount (negative to spend) and tells listeners of the change.
        /// </summary>
        public void AddCurrency(double amount, bool isInstant = false)
        {
            Currency += amount;
            OnCurrencyUpdate?.Invoke(amount, isInstant);
        }

        private static double GetDouble(string key)
        {
            double value;
            return double.TryParse(PlayerPrefs.GetString(key, "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? value
                : 0;
        }

        private static void SetDouble(string key, double value)
        {
            PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
