/*
 * Runs one level's flow by counting balls and score and announcing every change through public
 * UnityAction fields that other components subscribe to. Start loads the current level,
 * LevelLoaded resets the counters, and LevelReady switches to Gameplay and spawns the first ball.
 * Each BallFired call spawns the next ball until none remain. After that, coroutines wait for live
 * balls, any ad and auto mode, and then CheckGameOver offers one continue or ends the game.
 * LevelCompleted instead awards bullseye or perfect-play feedback and turns boss levels into a
 * pinata phase. FinalizeLevel converts unused balls into bonus points before saving the score and
 * advancing the level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Framework.GDPR;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using GarnoNo.Rating;
using UnityEngine;
using UnityEngine.Events;

public class GameManager : MonoSingleton<GameManager>
{
    public Camera MainCamera;

    [SerializeField] SelectedPatternHandler patternHandler;
    [SerializeField] UIHandler uiHandler;
    [SerializeField] BallFactory ballFactory;
    [SerializeField] PlayerHelper playerHelper;
    [SerializeField] ConsentBannerHandler consentBanner;

    GameStates currentState;
    /// <summary>
    /// Every assignment raises OnStateChange, even when the value does not change.
    /// </summary>
    public GameStates CurrentState
    {
        get => currentState;
        set
        {
            currentState = value;
            OnStateChange?.Invoke(value);
        }
    }

    public UnityAction<GameStates> OnStateChange;
    public UnityAction<int> OnBallFire;
    public UnityAction<int> OnScoreChange;
    public UnityAction<int> OnTargetsLeftChange;
    public UnityAction<int> OnExtraBallBonus;
    public UnityAction OnGameStarted;
    public UnityAction OnLevelReady;
    public UnityAction OnInitialTouch;
    public UnityAction OnContinueAppear;
    public UnityAction OnFinalTargetHit;
    public UnityAction<bool> OnGameOver;
    public UnityAction<bool> OnLevelComplete;
    public UnityAction<int> OnBonusLevelComplete;
    public UnityAction<TargetHandler> OnObstacleHit;
    public UnityAction<TargetHandler> OnObstacleShatter;
    public UnityAction<float> OnCameraShake;
    public UnityAction<float> OnCameraShakeAdd;
    public UnityAction OnHeadShot;
    public UnityAction OnBullsEye;
    public UnityAction OnBossLevelStarted;
    public UnityAction OnPinataStarted;
    public UnityAction OnPinataIncomingEnd;
    public UnityAction OnFinalizeLevel;
    public UnityAction OnAutoModePowerChange;
    public UnityAction OnAutoModeEnter;
    public UnityAction OnAutoModeStart;
    public UnityAction OnAutoModeEnd;
    public UnityAction<double, bool> OnVisibleCurrencyUpdate;

    /// <summary>
    /// Balls stay in this list after they are spent; WaitAllPlayerBallsShatterRoutine skips entries
    /// that are null or inactive.
    /// </summary>
    public List<PlayerHandler> SpawnedBalls = new List<PlayerHandler>();

    /// <summary>
    /// ballsLeft goes down once per fired ball, except in the Pinata state. AddExtraBall raises
    /// initialBallCount by the same amount, so initialBallCount minus ballsLeft is always the
    /// number of balls fired.
    /// </summary>
    private int ballsLeft;
    private int levelScore;
    /// <summary>
    /// Nothing in this class sets this back to true, so the continue offer in CheckGameOver appears
    /// at most once.
    /// </summary>
    private bool isFirstAttempt = true;
    private bool isInitialTouch = true;
    private int initialBallCount;
    private int minBallCount;

    public bool IsAdInProgress;
    public bool IsLevelEnded;
    public bool IsFinalTargetHit;
    public bool IsAutoModeActive;

    /// <summary>
    /// FinalScore is the carried LastScore, rounded, plus this level's score. It is set by
    /// CheckGameOver, GameOver and ExtraBallsAnimationRoutine.
    /// </summary>
    public int FinalScore = 0;

    /// <summary>
    /// The private setter goes through ScoreChanged, so listeners always receive the carried total
    /// and not just this level's points.
    /// </summary>
    public int Score
    {
        get => levelScore;
        private set
        {
            levelScore = value;
            ScoreChanged();
        }
    }

    private void Awake()
    {
    }

    void Start()
    {
        ReviewManager.ReviewPopupWaitCount = SettingsManager.Settings.PlayCountToShowReview;
        ReviewManager.ReviewPopupFirstAppearanceWaitCount = SettingsManager.Settings.PlayCountToShowReviewForTheFirstTime;
        
        LevelColorManager.Instance.PickColorPalette();
        LevelManager.Instance.LoadCurrentLevel();
        
        // The consent banner stays hidden during play and is allowed again in GameOver and after
        // level completion.
        consentBanner.CanShow = false;
    }

    /// <summary>
    /// Setting Score to 0 still raises OnScoreChange, so the HUD shows the score carried from
    /// earlier levels.
    /// </summary>
    public void LevelLoaded(int ballCount, int obstacleCount, int minBallToComplete)
    {
        initialBallCount = ballCount;
        ballsLeft = ballCount;
        minBallCount = minBallToComplete;
        OnBallFire?.Invoke(ballsLeft);
        Score = 0;
        GameStarted();
    }

    /// <summary>
    /// Only the first ball is spawned here; every later ball comes from BallFired.
    /// </summary>
    public void LevelReady()
    {
        CurrentState = GameStates.Gameplay;
        SpawnedBalls.Add(ballFactory.SpawnBall());
        OnBallFire?.Invoke(ballsLeft);
        OnLevelReady?.Invoke();
    }

    /// <summary>
    /// With 3 balls, the first two shots leave 2 and 1 and each spawns a new ball, while the third
    /// leaves 0 and starts the end check. In Pinata a ball is always spawned.
    /// </summary>
    public void BallFired()
    {
        BallsLeftMinus();
        if (ballsLeft > 0 || CurrentState == GameStates.Pinata)
        {
            SpawnedBalls.Add(ballFactory.SpawnBall());
        }
        else
        {
            IsLevelEnded = true;
            // During an ad, GameOverCheckRoutine waits for the ad to finish and then runs the same
            // GameOverLastCheck.
            if (IsAdInProgress)
            {
                StartCoroutine(GameOverCheckRoutine());
            }
            else
            {
                StartCoroutine(GameOverLastCheck());
            }
        }
    }

    void BallsLeftMinus()
    {
        // Pinata shots are free, but listeners still receive the unchanged count.
        if (CurrentState != GameStates.Pinata) ballsLeft--;
        OnBallFire?.Invoke(ballsLeft);
    }

    public void StartGameFromMenu()
    {
        if (LevelManager.Instance.IsBossLevel)
        {
            OnBossLevelStarted?.Invoke();
        }
    }

    public void ScreenTouchedOnGameplay()
    {
        // Only the first touch raises OnInitialTouch and the boss announcement.
        if (isInitialTouch)
        {
            OnInitialTouch?.Invoke();
            StartGameFromMenu();
            isInitialTouch = false;
        }
    }

    public void TargetHit(TargetHandler target)
    {
        OnObstacleHit?.Invoke(target);
    }

    public void TargetShatter(TargetHandler target)
    {
        OnObstacleShatter?.Invoke(target);
        
        // Points scale with the level index, so PointPerTarget 10 at CurrentLevel 4 gives (4+1)*10
        // = 50 per shatter.
        var point = (UserDataManager.Instance.CurrentLevel + 1) * SettingsManager.Settings.PointPerTarget;
        
        Score += point;
        HitScoreText.ScoreTextAt(target.transform.position, point);
        
        RubyHapticManager.Haptic(HapticTypes.Selection);
    }

    public void TargetsLeftChanged(int targetsLeft)
    {
        OnTargetsLeftChange?.Invoke(targetsLeft);
    }

    void ScoreChanged()
    {
        // LastScore is a float carried between levels, so LastScore 120.4 with levelScore 50
        // reports 170.
        var totalScore = Mathf.RoundToInt(UserDataManager.Instance.LastScore) + levelScore;
        OnScoreChange?.Invoke(totalScore);
    }

    /// <summary>
    /// Before ending the game, this waits until no ball is still active, then for LevelHandler's
    /// check, a one-second pause and the end of auto mode. A level completed during these waits
    /// leaves the Gameplay state, and that skips CheckGameOver.
    /// </summary>
    IEnumerator GameOverLastCheck()
    {
        yield return WaitAllPlayerBallsShatterRoutine();
        yield return LevelHandler.Instance.GameOverCheckRoutine();
        yield return new WaitForSeconds(1);
        
        yield return new WaitWhile(() => IsAutoModeActive);

        if (currentState == GameStates.Gameplay)
        {
            CheckGameOver();
        }
    }

    IEnumerator WaitAllPlayerBallsShatterRoutine()
    {
        // Polls four times a second rather than every frame.
        while (SpawnedBalls.Any(o => o != null && o.gameObject.activeInHierarchy))
        {
            yield return new WaitForSeconds(0.25f);
        }
    }

    public void GameStarted()
    {
        OnGameStarted?.Invoke();
        EventsHandler.Instance.SendLevelStartEvent();
        UserDataManager.Instance.LastPlayedLevel = UserDataManager.Instance.CurrentLevel;
    }

    /// <summary>
    /// The first failure shows the continue screen if a rewarded video is available or hearts
    /// remain. Every other case ends the game.
    /// </summary>
    public void CheckGameOver()
    {
        FinalScore = Mathf.RoundToInt(UserDataManager.Instance.LastScore) + levelScore;
        if (isFirstAttempt)
        {
            if (ElteFen.HasRewardedVideo() || UserDataManager.Instance.HeartCount > 0)
            {
                uiHandler.Transition(UIHandlerType.InGame, UIHandlerType.Continue);
                OnContinueAppear?.Invoke();
            }
            else
            {
                GameOver();
            }
        }
        else
        {
            GameOver();
        }

        isFirstAttempt = false;
    }

    public void GameOver()
    {
        IsLevelEnded = true;
        
        consentBanner.CanShow = true;
        
        uiHandler.Transition(UIHandlerType.InGame, UIHandlerType.GameOver);
        CurrentState = GameStates.GameOver;
        EventsHandler.Instance.SendLevelFailEvent();

        // The total must be computed before LastScore and levelScore are cleared. Clearing them
        // makes the next run start from zero.
        var totalScore = Mathf.RoundToInt(UserDataManager.Instance.LastScore) + levelScore;
        var isHighScore = UserDataManager.Instance.AddNewScore(totalScore);
        UserDataManager.Instance.LastScore = 0;
        levelScore = 0;
        FinalScore = totalScore;
        OnGameOver?.Invoke(isHighScore);
        
        ElteFen.OnGameFinished(true, totalScore);
        SoundManager.PlaySound(AudioTypes.Fail);
        ReviewManager.CheckAndShowReviewNag(SettingsManager.Settings.ITunesURL, false);
    }

    public void FinalTargetHit()
    {
        IsFinalTargetHit = true;
        OnFinalTargetHit?.Invoke();
    }

    /// <summary>
    /// If an ad is playing, completion is retried through LevelCompleteCheckRoutine once the ad
    /// ends.
    /// </summary>
    public void LevelCompleted()
    {
        if (IsAdInProgress)
        {
            StartCoroutine(LevelCompleteCheckRoutine());
            return;
        }
        
        IsLevelEnded = true;
        
        // Bullseye is checked first, so clearing the level with one ball never also counts as
        // perfect play. For example, with 5 balls and minBallCount 3, ballsLeft 4 gives a
        // bullseye, and ballsLeft 2 (3 fired) gives perfect play.
        if(initialBallCount - ballsLeft <= 1)
        {
            OnBullsEye?.Invoke();
            SoundManager.PlaySound(AudioTypes.Bullseye);    
        }
        else if(initialBallCount - ballsLeft <= minBallCount)
        {
            OnHeadShot?.Invoke();
            SoundManager.PlaySound(AudioTypes.PerfectPlay);    
        }

        // Boss levels wait 1.5 seconds in PinataWait before the pinata, and that state keeps
        // GameOverLastCheck from ending the game.
        if (LevelManager.Instance.IsBossLevel)
        {
            Invoke(nameof(StartPinata), 1.5f);
            CurrentState = GameStates.PinataWait;
        }
        else
        {
            FinalizeLevel();
        }
    }

    void StartPinata()
    {
        OnPinataStarted?.Invoke();
        LevelManager.Instance.LoadPinataLevel();
        // When the pinata has arrived, the state becomes Pinata. If no balls remain, BallFired is
        // called, and because the state is now Pinata it spawns a ball without lowering the count.
        OnPinataIncomingEnd += () =>
        {
            CurrentState = GameStates.Pinata;
            if (ballsLeft <= 0)
            {
                BallFired();
            }
        };
    }

    public void FinalizeLevel()
    {
        CurrentState = GameStates.LevelCompleted;
        StartCoroutine(ExtraBallsAnimationRoutine());
        OnFinalizeLevel?.Invoke();

        // CurrentLevel has not been incremented yet at this point, so these milestone events use
        // the index of the level just finished.
        switch (UserDataManager.Instance.CurrentLevel)
        {
            case 10:
                ElteFen.TrackCustomEvent("p6uvs7");
                break;
            case 50:
                ElteFen.TrackCustomEvent("a0qmrl");
                break;
            case 100:
                ElteFen.TrackCustomEvent("s5xy6r");
                break;
            case 150:
                ElteFen.TrackCustomEvent("9orexa");
                break;
            case 200:
                ElteFen.TrackCustomEvent("nyb7gp");
                break;
        }
    }

    IEnumerator ExtraBallsAnimationRoutine()
    {
        yield return new WaitForSeconds(1);

        // Each remaining ball is worth ten times the per-target points and is counted down every
        // 0.15 seconds, unless IsBallAmountOverride is set. For example, at CurrentLevel 4 with
        // PointPerTarget 10, two leftover balls add 2 × 500 = 1000. The count drops because the
        // state is LevelCompleted, not Pinata.
        while (ballsLeft > 0 && !UserDataManager.Instance.IsBallAmountOverride)
        {
            var extraBallBonus = (UserDataManager.Instance.CurrentLevel + 1) * SettingsManager.Settings.PointPerTarget * 10;
            OnExtraBallBonus?.Invoke(extraBallBonus);
            levelScore += extraBallBonus;
            ScoreChanged();
            BallsLeftMinus();
            yield return new WaitForSeconds(0.15f);
        }
        
        yield return new WaitForSeconds(0.5f);

        if (LevelManager.Instance.IsBossLevel)
        {
            uiHandler.Transition(UIHandlerType.InGame, UIHandlerType.BonusCompleted);
        }
        else
        {
            uiHandler.Transition(UIHandlerType.InGame, UIHandlerType.LevelCompleted);
        }
        
        consentBanner.CanShow = true;
        
        ReviewManager.CheckAndShowReviewNag(SettingsManager.Settings.ITunesURL, true);
        
        var totalScore = Mathf.RoundToInt(UserDataManager.Instance.LastScore) + levelScore;
        var isHighScore = UserDataManager.Instance.AddNewScore(totalScore);
        // Unlike GameOver, LastScore keeps the total here, so the next level starts from it.
        UserDataManager.Instance.LastScore = totalScore;
        FinalScore = totalScore;
        OnLevelComplete?.Invoke(isHighScore);
        
        StartCoroutine(PlaySuccessSoundWithDelay(0.25f));
        
        // Before the increment, this matches level indices 6, 14, 22 and so on, because 6+2 = 8.
        if ((UserDataManager.Instance.CurrentLevel + 2) % 8 == 0 &&
            MarketManager.Instance.IsSecretPatternAvailable())
        {
            PopupManager.Instance.Show<PopupSecretSkin>(0f, false);
        }
        
        // The level index is advanced only after the score and popup checks that use the old
        // index.
        UserDataManager.Instance.CurrentLevel++;
        
        GameCenterManager.Instance.PostScoreOnLeaderBoard((UserDataManager.Instance.CurrentLevel + 1));
        ElteFen.OnGameFinished(false, FinalScore);
        EventsHandler.Instance.SendLevelCompleteEvent();
        LevelManager.Instance.CurrentLevel.RepeatCount++;
    }

    IEnumerator PlaySuccessSoundWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.PlaySound(AudioTypes.Success);
    }

    public void ReloadLevel()
    {
        LoadGameScene();
    }
    
    private void LoadGameScene()
    {
        StartCoroutine(LoadSceneRoutine("GameScene"));
    }

    public void LoadMenuScene()
    {
        ObjectPooler.CallAllPooledObjects(true);
        StartCoroutine(LoadSceneRoutine("MenuScene"));
    }
    
    private bool loadingNextLevel = false;
    /// <summary>
    /// The wait time comes from the loading transition. The flag blocks any later load request that
    /// gets past the wait, and this class does not clear it.
    /// </summary>
    IEnumerator LoadSceneRoutine(string sceneName)
    {
        float waitTime = uiHandler.TransitionTo(UIHandlerType.Loading);
        yield return new WaitForSeconds(waitTime);
        if (loadingNextLevel)
        {
            yield break;
        }

        loadingNextLevel = true;
        // Scene teardown and loading are not run directly; they are passed to
        // ElteFen.ShowInterstitial as a callback.
        ElteFen.ShowInterstitial(() =>
        {
            LevelHandler.Instance?.DisableEverything();
            LoadingManager.Instance.IsFirstLoad = false;
            LoadingManager.Instance.ClearLevel();
            LoadingManager.Instance.LoadScene(sceneName);
        });
    }
    
    public void NextLevel()
    {
        ReloadLevel();
    }

    public void SkipLevel()
    {
        // The skipped level's points are added to the carried LastScore before the level index is
        // advanced.
        UserDataManager.Instance.LastScore = Mathf.RoundToInt(UserDataManager.Instance.LastScore) + levelScore;
        playerHelper.ResetHelpingOptions(true);
        UserDataManager.Instance.CurrentLevel++;
        EventsHandler.Instance.SendLevelCompleteEvent();
        ElteFen.TrackCustomEvent("n4e5qa");
        LevelManager.Instance.CurrentLevel.RepeatCount++;
        LoadGameScene();
    }
    
    /// <summary>
    /// Both counts rise together, so bonus balls do not change the fired count used for bullseye
    /// and perfect play.
    /// </summary>
    public void AddExtraBall(int count = 1)
    {
        initialBallCount += count;
        ballsLeft += count;
        OnBallFire?.Invoke(ballsLeft);
    }

    IEnumerator GameOverCheckRoutine()
    {
        // Checks the ad flag once per frame.
        while (IsAdInProgress)
        {
            yield return null;
        }
        StartCoroutine(GameOverLastCheck());
    }
    
    IEnumerator LevelCompleteCheckRoutine()
    {
        while (IsAdInProgress)
        {
            yield return null;
        }
        LevelCompleted();
    }

    public void UpdateSkin() => patternHandler.RefreshWallMaterial();
}
