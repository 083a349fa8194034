/*
 * Describes one ball in the market and works out its shop state from the user's selected ball, its
 * unlock type and flags stored in PlayerPrefs. State checks selection first, then IsUnlocked, then
 * maps the unlock type to the action the market offers.
 */
using UnityEngine;

/// <summary>
/// Scriptable Object to hold the ball details.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Ball Details")]
public class BallDetails : UnlockableDetails
{
    public string Key;
    public Mesh Mesh;
    public Material Material;

    /// <summary>
    /// This is the sticker texture for the ball.
    /// </summary>
    /// 

    public Texture2D Sticker;
    public Sprite MarketIcon;
    public int Price;
    public int VideoWatchPrice;
    public int Id;
    public UnlockType UnlockType;

    public MarketState State
    {
        get
        {
            // && binds tighter than ||, so the ball is selected when its Id matches, or when the
            // stored ID is -1 and this is a Default ball.
            if (UserDataManager.Instance.SelectedBallID == Id ||
                UserDataManager.Instance.SelectedBallID == -1 // Default value for old users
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
                case UnlockType.PremiumPack:
                    return MarketState.PremiumPack;
                default:
                    // Default balls never get here, since IsUnlocked is true for them. A Secret
                    // ball has no case, so it ends here and is treated as unlocked.
                    Debug.LogError("Unknown state in BallType.State, assuming it is unlocked...");
                    return MarketState.Unlocked;
            }
        }
    }

    private string unlockedKey => UnlockedKeyOf(Id);

    public static string UnlockedKeyOf(int id)
    {
        return $"UnlockedBall{id}";
    }

    private string watchedVideosKey => $"WatchedBall{Id}";

    public override bool IsUnlocked
    {
        get
        {
            if (UnlockType == UnlockType.Default) return true;

            if (UnlockType == UnlockType.PremiumPack) return PurchaseManager.IsPremiumPackPurchased;

            return PlayerPrefs.GetInt(unlockedKey, 0) == 1;
        }
    }

    public static bool IsThisUnlocked(int id)
    {
        return PlayerPrefs.GetInt(UnlockedKeyOf(id), 0) == 1;
    }

    /// <summary>
    /// Currency is rounded first: 99.6 becomes 100, so a price of 100 counts as affordable.
    /// </summary>
    public bool CanAfford => Price <= Mathf.RoundToInt((float) UserDataManager.Instance.Currency);

    public int WatchedVideos
    {
        get => PlayerPrefs.GetInt(watchedVideosKey, 0);
        set => PlayerPrefs.SetInt(watchedVideosKey, value);
    }

    public void UnlockBall()
    {
        PlayerPrefs.SetInt(unlockedKey, 1);
    }
}
