using UnityEngine;
using GarnoNo;

/// <summary>
/// Level manager.
/// </summary>
public class LevelManager : MonoSingleton<LevelManager>
{
    /// <summary>
    /// The level order of the game.
    /// </summary>
    [SerializeField] private LevelOrder levelOrder;

    /// <summary>
    /// Loaded through the same level path, so it replaces the current level scene.
    /// </summary>
    [SerializeField] private SceneField pinataLevel;

    /// <summary>
    /// The name of the current level.
    /// </summary>
    private SceneField currentLevel;

    /// <summary>
    /// The index of current level regardless of last played one.
    /// </summary>
    private int levelIndex;

    /// <summary>
    /// The boss state of the current level.
    /// </summary>
    private bool isBossLevel;

    private int segmentIndex;
    private bool isLevelIndexCalculated;

    [SerializeField] private bool shouldLoadLevels = true;

    /// <summary>
    /// Resolved lazily from the index, so reading it before a load still gives the level that would
    /// be loaded.
    /// </summary>
    public SceneField CurrentLevel
    {
        get
        {
            if (currentLevel == null)
                currentLevel = IsBossLevel
                    ? levelOrder.GetBossLevel(LevelIndex)
                    : levelOrder.GetLevel(LevelIndex);
            return currentLevel;
        }
        private set { currentLevel = value; }
    }

    public int LevelIndex
    {
        get
        {
            if (!isLevelIndexCalculated)
            {
                DecideLevelIndex();
            }

            return levelIndex;
        }
    }

    public bool IsBossLevel
    {
        get
        {
            if (!isLevelIndexCalculated)
            {
                DecideLevelIndex();
            }

            return isBossLevel;
        }
    }

    public int SegmentIndex
    {
        get
        {
            if (!isLevelIndexCalculated)
            {
                DecideLevelIndex();
            }

            return segmentIndex;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// Runs before all first frame updates.
    /// </summary>
    private void Start()
    {
        if (!isLevelIndexCalculated)
        {
            DecideLevelIndex();
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
    }

    public void LoadPinataLevel()
    {
        LoadingManager.Instance.LoadLevel(pinataLevel);
    }

    public void LoadCurrentLevel()
    {
        LoadLevel();
    }

    void LoadLevel()
    {
        CurrentLevel = IsBossLevel
            ? levelOrder.GetBossLevel(LevelIndex)
            : levelOrder.GetLevel(LevelIndex);

        LoadingManager.Instance.LoadLevel(CurrentLevel);
    }

    /// <summary>
    /// Decides the level index based on user's current level and number of levels in each segment {Challenging levels and normal levels}.
    /// </summary>
    private void DecideLevelIndex()
    {
        // CurrentLevel is zero-based; levelToLook is one-based. A level override also rewrites
        // CurrentLevel to match.
        int levelToLook = UserDataManager.Instance.CurrentLevel + 1;
        if (UserDataManager.Instance.IsLevelOverride)
        {
            levelToLook = UserDataManager.Instance.LevelOverride;
            UserDataManager.Instance.CurrentLevel = levelToLook - 1;
        }

        // A segment is LevelsPerBoss normal levels plus one boss level, and every multiple of its
        // length is a boss level.
        int totalLevelsPerSegment = (SettingsManager.Settings.LevelsPerBoss + 1);
        isBossLevel = (levelToLook % totalLevelsPerSegment == 0);
        if (isBossLevel)
        {
            segmentIndex = totalLevelsPerSegment - 1;
            // Example with LevelsPerBoss 4, so segment length 5: level 10 is boss index 1.
            levelIndex = (levelToLook / totalLevelsPerSegment) - 1;
        }
        else
        {
            segmentIndex = levelToLook % totalLevelsPerSegment - 1;
            // Subtracts the bosses already passed. Example: level 7 gives 7 − 1 − 1 = normal index
            // 5 and segment slot 1.
            levelIndex = levelToLook -
                         (levelToLook / totalLevelsPerSegment) - 1;
        }

        // The result is cached for good, so later changes to CurrentLevel are not reflected unless
        // this is reset.
        isLevelIndexCalculated = true;
    }
}
