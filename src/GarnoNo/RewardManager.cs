/*
 * Builds fortune-wheel prize lists from serialized RewardDetails grouped by win-chance group, and
 * applies a won reward to user data. PopulateFortuneWheelSlices rebuilds the groups and then draws
 * through GetAReward. GetAReward removes non-repeatable rewards from their group list as they are
 * picked, so a single wheel does not repeat them. ApplyReward is static and raises OnApplyReward
 * on the singleton instance after every reward.
 */
namespace GarnoNo
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Events;

    [System.Serializable]
    public class ReorderableList_RewardSprite : ReorderableList<Sprite>
    {

    }

    public class RewardManager : MonoSingleton<RewardManager>
    {
        /// <summary>
        /// Indexed by the RewardType's integer value, so the sprite order must follow the enum's
        /// order.
        /// </summary>
        [SerializeField] private ReorderableList_RewardSprite rewardSprites;
        [SerializeField] private RewardDetails[] allRewards;
        /// <summary>
        /// Rebuilt at Start and for each wheel; the lists shrink as non-repeatable rewards are
        /// drawn.
        /// </summary>
        private Dictionary<WinChanceGroup, List<RewardDetails>> rewardsByWinChanceGroups;
        /// <summary>
        /// Added unchanged to every wheel rather than drawn from a group.
        /// </summary>
        public RewardDetails present;
        public UnityAction OnApplyReward;

        public RewardDetails[] AllRewards { get { return allRewards; } }

        public Sprite SpriteOf(RewardType rewardType)
        {
            // Sticker rewards carry their own icons in their details, so a Sticker request logs an
            // error and gets null.
            if (rewardType != RewardType.Sticker) return rewardSprites[(int)rewardType];
            Debug.LogError("You are trying to get specific ball or pattern icon with SpriteOf(RewardType). " +
                           "If you need sprite of a specific ball or pattern, you need to get it from its RewardDetails.");
            return null;
        }
        private void Start()
        {
            GroupAllRewardsByTheirWinChanceGroups();
        }

        /// <summary>
        /// Fills the list in order: one reward per enum group, then two from EasyToWin, then
        /// present, then EasiestToWin until sliceCount. With four enum values and every draw
        /// succeeding, sliceCount 8 gives 4 + 2 + 1 + 1 = 8. A failed draw leaves the result
        /// shorter, and a sliceCount below the fixed part leaves it longer.
        /// </summary>
        public List<RewardDetails> PopulateFortuneWheelSlices(int sliceCount)
        {
            // Regrouping brings back the non-repeatable rewards that earlier wheels removed.
            GroupAllRewardsByTheirWinChanceGroups();
            List<RewardDetails> result = new List<RewardDetails>();
            int lastAddedIndex = -1;
            int wChanceGroupsLength = System.Enum.GetValues(typeof(WinChanceGroup)).Length;

            for (int g = 0; g < wChanceGroupsLength; g++)
            {
                RewardDetails pickedReward = GetAReward((WinChanceGroup)g);
                if (pickedReward != null)
                {
                    result.Add(pickedReward);
                    lastAddedIndex++;
                }
                else
                {
                    Debug.LogError("There are not enough repeatedly pickable reward in " + (WinChanceGroup)g);
                }
            }

            // j runs from lastAddedIndex+1 up to lastAddedIndex+2, so this loop makes exactly two
            // EasyToWin draws.
            for (int i = lastAddedIndex + 3, j = lastAddedIndex + 1; j < i; j++)
            {
                RewardDetails pickedReward = GetAReward(WinChanceGroup.EasyToWin);
                if (pickedReward != null)
                {
                    result.Add(pickedReward);
                    lastAddedIndex++;
                }
                else
                {
                    Debug.LogError("There are no rewards in " + WinChanceGroup.EasyToWin + " group!");
                }
            }

            result.Add(present);
            lastAddedIndex++;

            // Starts just past the present's index, so the count reaches sliceCount when all
            // earlier draws succeeded.
            for (int i = lastAddedIndex + 1; i < sliceCount; i++)
            {
                RewardDetails pickedReward = GetAReward(WinChanceGroup.EasiestToWin);
                if (pickedReward != null)
                {
                    result.Add(pickedReward);
                }
                else
                {
                    Debug.LogError("There are not enough repeatedly pickable reward in " + WinChanceGroup.EasiestToWin);
                }
            }
            return result;
        }

        private void GroupAllRewardsByTheirWinChanceGroups()
        {
            if (rewardsByWinChanceGroups != null) rewardsByWinChanceGroups.Clear();
            else rewardsByWinChanceGroups = new Dictionary<WinChanceGroup, List<RewardDetails>>();

            foreach (WinChanceGroup winChanceGroup in System.Enum.GetValues(typeof(WinChanceGroup)))
            {
                // Every enum value gets a list, even an empty one, so GetAReward's dictionary
                // lookup finds a key for every enum value.
                rewardsByWinChanceGroups[winChanceGroup] = allRewards.Where(reward => reward.WinChanceGroup == winChanceGroup).ToList();
            }
        }

        /// <summary>
        /// Picks a uniformly random reward from group g and returns null if the group is empty. A
        /// non-repeatable pick is removed from the list even when it is then rejected. The loop
        /// draws again while the pick is a sticker that is already unlocked.
        /// </summary>
        public RewardDetails GetAReward(WinChanceGroup g)
        {
            RewardDetails r;
            do
            {
                if (rewardsByWinChanceGroups[g].Count == 0)
                {
                    Debug.LogError("Every win chance group has to have at least one repeatedly pickable and non-unlockable reward");
                    return null;
                }
                // The integer overload of Random.Range excludes its upper bound, so index always
                // falls in 0..Count-1.
                int index = Random.Range(0, rewardsByWinChanceGroups[g].Count);
                r = rewardsByWinChanceGroups[g][index];
                if (!r.RepeatadlyPickable)
                {
                    rewardsByWinChanceGroups[g].RemoveAt(index);
                }
            } while (r.RewardType == RewardType.Sticker && ((UnlockableRewardDetails)r).UnlockableDetails.IsUnlocked);
            return r;
        }

        /// <summary>
        /// Heart adds to the heart count, Ruby and MoreRuby both add currency, and Surprise changes
        /// nothing. Sticker unlocks the ball and selects it. OnApplyReward fires after every type.
        /// </summary>
        public static void ApplyReward(RewardDetails details)
        {
            switch (details.RewardType)
            {
                case RewardType.Heart:
                    UserDataManager.Instance.HeartCount += details.Amount;
                    break;
                case RewardType.MoreRuby:
                    UserDataManager.Instance.AddCurrency(details.Amount);
                    break;
                case RewardType.Ruby:
                    UserDataManager.Instance.AddCurrency(details.Amount);
                    break;
                case RewardType.Surprise:
                    break;
                case RewardType.Sticker:
                    var u = (UnlockableRewardDetails)details;
                    // Assumes that the unlockable behind a sticker is always a BallDetails.
                    var b = (BallDetails)u.UnlockableDetails;
                    b.UnlockBall();
                    MarketManager.Instance.SelectBall(b.Id);
                    break;
            }

            Instance.OnApplyReward?.Invoke();
        }

        /// <summary>
        /// Fixed probability per group; any enum value not listed maps to 0.
        /// </summary>
        public static float WinChanceOf(WinChanceGroup g)
        {
            switch (g)
            {
                case WinChanceGroup.HardestToWin:
                    return 0.005f;
                case WinChanceGroup.HardToWin:
                    return 0.1f;
                case WinChanceGroup.EasyToWin:
                    return 0.3f;
                case WinChanceGroup.EasiestToWin:
                    return 1f;
                default:
                    return 0;
            }
        }
    }
}
