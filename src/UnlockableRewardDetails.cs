/*
 * Rewards a market item and shows a ball's icon for stickers and a pattern's icon otherwise; an
 * item of the wrong type throws on the cast.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/UnlockableRewardDetails")]
public class UnlockableRewardDetails : RewardDetails
{
    public UnlockableDetails UnlockableDetails;

    public override Sprite Sprite
    {
        get
        {
            if (RewardType == RewardType.Sticker) return ((BallDetails)UnlockableDetails).MarketIcon;
            else return ((PatternDetails)UnlockableDetails).MarketIcon;
        }
    }
}
