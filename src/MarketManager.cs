/*
 * Holds the ball and pattern catalogues and turns the player's selected ball and pattern ids,
 * stored in UserDataManager, into their detail objects. Awake merges the secret and regular
 * patterns into one lookup list, then Start sorts the balls and resolves both saved selections. An
 * id that matches nothing falls back to the first entry whose UnlockType is Default. Selecting an
 * id writes it to UserDataManager before resolving it, and unlocking a secret pattern also selects
 * it.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GarnoNo;
using GarnoNo.Framework;

public class MarketManager : GarnoNo.MonoSingleton<MarketManager>
{
    [SerializeField]
    BallDetailsReorderable AllBalls;
    [SerializeField]
    PatternDetailsReorderable regularPatterns;
    [SerializeField]
    PatternDetailsReorderable secretPatterns;

    public BallDetails CurrentBallDetails;
    public PatternDetails CurrentPatternDetails;

    List<PatternDetails> allPatterns;
    void Start()
    {
        // Sorted by unlock type, then price, then video-watch price; the sorted list replaces the
        // serialized one, so GetAllBalls returns items in this order.
        AllBalls.List = AllBalls.OrderBy(o => o.UnlockType).ThenBy(o => o.Price).ThenBy(o => o.VideoWatchPrice).ToList();
        // Start runs after Awake, so allPatterns is already filled when the saved pattern id is
        // resolved.
        UpdateCurrentBall(UserDataManager.Instance.SelectedBallID);
        UpdateCurrentPattern(UserDataManager.Instance.SelectedPatternID);
    }

    private void Awake()
    {

        allPatterns = new List<PatternDetails>();

        // Secret patterns come first, so if an id appears in both lists, lookups by id find the
        // secret one.
        allPatterns = allPatterns.Concat(secretPatterns).Concat(regularPatterns).ToList();
    }



    public void SelectBall(int id)
    {
        UserDataManager.Instance.SelectedBallID = id;
        UpdateCurrentBall(id);
    }

    public void SelectPattern(int id)
    {
        UserDataManager.Instance.SelectedPatternID = id;
        UpdateCurrentPattern(id);
    }

    void UpdateCurrentPattern(int id)
    {
        // An id with no match, such as a saved id no longer in any list, falls back to the first
        // regular Default pattern; the result is null if there is none.
        var pattern = allPatterns.FirstOrDefault(o => o.Id == id);
        if (pattern == null)
        {
            CurrentPatternDetails = GetDefaultPattern();
        }
        else
        {
            CurrentPatternDetails = pattern;
        }

    }

    void UpdateCurrentBall(int id)
    {
        var ball = AllBalls.List.FirstOrDefault(o => o.Id == id);
        if (ball == null)
        {
            CurrentBallDetails = GetDefaultBall();
        }
        else
        {
            CurrentBallDetails = ball;
        }

    }

    public List<BallDetails> GetAllBalls()
    {
        return AllBalls.List;
    }

    public List<PatternDetails> GetRegularPatterns()
    {
        return regularPatterns.List;
    }

    public List<PatternDetails> GetSecretPatterns()
    {
        return secretPatterns.List;
    }
    /// <summary>
    /// True only when at least one secret pattern is still in the LockedSecret state and
    /// ElteFen.HasRewardedVideo() also returns true.
    /// </summary>
    public bool IsSecretPatternAvailable()
    {
        //there is something to unlock
        var patternAvailable = secretPatterns.LastOrDefault(o => o.State == MarketState.LockedSecret) != null;

        return patternAvailable && ElteFen.HasRewardedVideo();
    }

    public PatternDetails GetSecretPatternToUnlock()
    {
        // LastOrDefault picks the locked secret pattern nearest the end of the list, which is the
        // same one UnlockSecretPattern unlocks.
        return secretPatterns.LastOrDefault(o => o.State == MarketState.LockedSecret);
    }
    public void UnlockSecretPattern()
    {
        // Uses the same query as GetSecretPatternToUnlock, so the pattern offered is the pattern
        // that gets unlocked.
        var pattern = secretPatterns.LastOrDefault(o => o.State == MarketState.LockedSecret);
        if (pattern == null)
        {
            Debug.LogError("What has this game become.. full of bugs... ");
            return;
        }
        pattern.UnlockPattern();
        // Selecting stores the id, so the newly unlocked pattern becomes the active one.
        SelectPattern(pattern.Id);
    }

    BallDetails GetDefaultBall()
    {
        return AllBalls.FirstOrDefault(o => o.UnlockType == UnlockType.Default);
    }

    PatternDetails GetDefaultPattern()
    {
        return regularPatterns.FirstOrDefault(o => o.UnlockType == UnlockType.Default);
    }

    public bool CanAffordAnything
    {
        get
        {
            // Only items that are still locked and priced in rubies count; secret patterns are not
            // checked.
            bool canAffordBall = AllBalls.Any(o => (!o.IsUnlocked) && o.UnlockType == UnlockType.Ruby && o.CanAfford);
            bool canAffordPattern = regularPatterns.Any(o => (!o.IsUnlocked) && o.UnlockType == UnlockType.Ruby && o.CanAfford);
            return canAffordBall || canAffordPattern;
        }
    }
}
