/*
 * Describes one reward: its type, a stored amount and a win chance group. Its sprite is looked up
 * by type unless a subclass overrides it.
 */
using GarnoNo;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/RewardDetails")]
public class RewardDetails : ScriptableObject
{
    public int Id;
    public RewardType RewardType;
    public bool RepeatadlyPickable;
    [SerializeField] int amount;
    public WinChanceGroup WinChanceGroup;

    public virtual Sprite Sprite => RewardManager.Instance.SpriteOf(RewardType);

    /// <summary>
    /// Calculates amount.
    /// </summary>
    public int Amount
    {
        get
        {
            // Sticker and Surprise rewards always count as one, whatever amount holds.
            switch (RewardType)
            {
                case RewardType.Sticker:
                    return 1;
                case RewardType.Surprise:
                    return 1;
                default:
                    return amount;
            }
        }
    }
}
