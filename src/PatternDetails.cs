/*
 * Describes one wall pattern in the market and works out its shop state from the selected pattern,
 * its unlock type and per-Id PlayerPrefs flags. The checks run in the same order as for balls:
 * selection, then unlock, then unlock type.
 */
using UnityEngine;

/// <summary>
/// Contains details about pattern such as pattern material.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Pattern Details")]
public class PatternDetails : UnlockableDetails
{
    public Material WallMaterial;
    public Sprite MarketIcon;
    public bool WillUseThemeColor;
    public int Price;
    public int VideoWatchPrice;

    public int Id;
    public UnlockType UnlockType;

    public MarketState State
    {
        get
        {
            // As with balls, && binds first: the pattern is selected on an Id match, or when the
            // stored ID is -1 and this is a Default pattern.
            if (UserDataManager.Instance.SelectedPatternID == Id ||
                UserDataManager.Instance.SelectedPatternID == -1 // Default value for old users
                && UnlockType == UnlockType.Default) return MarketState.Selected;

            if (IsUnlocked) return MarketState.Unlocked;

            switch (UnlockType)
            {
                case UnlockType.Ruby:
                    return MarketState.Buy;
                case UnlockType.Video:
                    return MarketState.Watch;
                case UnlockType.FollowRuby:
                    return MarketState.FollowRuby;
                case UnlockType.Secret:
                    return MarketState.LockedSecret;
                // Unlike balls, PremiumPack has no case here, so such a pattern without a stored
                // flag ends here and counts as unlocked.
                default:
                    Debug.LogError("Unknown state in BallType.State, assuming it is unlocked...");
                    return MarketState.Unlocked;
            }
        }
    }

    private string unlockedKey => $"UnlockedPattern{Id}";

    private string watchedVideosKey => $"WatchedPattern{Id}";

    public override bool IsUnlocked
    {
        get
        {
            if (UnlockType == UnlockType.Default) return true;

            return PlayerPrefs.GetInt(unlockedKey, 0) == 1;
        }
    }

    /// <summary>
    /// Rounds currency to the nearest whole number before comparing, as for balls.
    /// </summary>
    public bool CanAfford => Price <= Mathf.RoundToInt((float) UserDataManager.Instance.Currency);

    public int WatchedVideos
    {
        get => PlayerPrefs.GetInt(watchedVideosKey, 0);
        set => PlayerPrefs.SetInt(watchedVideosKey, value);
    }

    public void UnlockPattern()
    {
        PlayerPrefs.SetInt(unlockedKey, 1);
    }
}
