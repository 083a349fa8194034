/*
 * Drives the in-game HUD: level indicator, score, balls left, progress bar, currency, tutorials,
 * boss and bonus-level popups, and the skip and extra-ball ad buttons. Start subscribes handlers
 * to GameManager events, fills the level labels, then builds either the boss-level field or a row
 * of level dots. After that, GameManager events push new values in, and tweens hide or restore HUD
 * parts as a level moves into the pinata bonus and then finalizes. Both ad buttons save the event
 * timer and set IsAdInProgress before the video, then settle the flag and timer in the
 * rewarded-video callback.
 */
using System.Collections.Generic;
using DG.Tweening;
using GarnoNo;
using GarnoNo.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InGameUIHandler : BaseUIHandler
{
    private MenuFadeHandler _menuFade;
    [SerializeField] private TextMeshProUGUI ballsLeftText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI currentLevelText;
    [SerializeField] private TextMeshProUGUI nextLevelText;
    [SerializeField] private TextMeshProUGUI comboCommentText;
    [SerializeField] private Image levelDotTemplate;
    [SerializeField] private Image progressBarBG;
    [SerializeField] private Image progressBarFill;
    [SerializeField] private Image progressBarHandle;
    [SerializeField] private Image currentLevelIndicatorBG;
    [SerializeField] private Image nextLevelIndicatorBG;
    [SerializeField] private Image bossIconRegularLevel;
    [SerializeField] private Image bossIconBossLevel;
    [SerializeField] private TextMeshProUGUI bossLevelText;
    [SerializeField] private Image bossPopupBG;
    [SerializeField] private TextMeshProUGUI bossPopupText;
    [SerializeField] private TextMeshProUGUI currentRubyText;
    [SerializeField] private Transform levelDotsRoot;
    [SerializeField] private Transform extraBallBonusPos;
    [SerializeField] private Sprite levelDotSmall;
    [SerializeField] private Sprite levelDotBig;
    [SerializeField] private Sprite currentLevelIndicatorBGFlipped;
    [SerializeField] private HorizontalLayoutGroup regularLevelsField;
    [SerializeField] private HorizontalLayoutGroup bossLevelField;
    [SerializeField] private Animator bossIncoming;
    [SerializeField] private GameObject skipButton;
    [SerializeField] private GameObject ballsLeftContainer;
    [SerializeField] private GameObject autoModeGroup;
    [SerializeField] private DragTutorialHandler tutorial;
    [SerializeField] private DragTutorialHandler autoModeTutorial;
    [SerializeField] private Color bonusLevelTextColor;
    private Coroutine comboRoutine;
    private List<Image> levelDots;

    /// <summary>
    /// Starts true so the first initial touch fades the tutorial out; HideTutorial clears it so
    /// later touches do nothing.
    /// </summary>
    private bool isTutorialActive = true;

    /// <summary>
    /// Looked up on first use and kept in _menuFade afterwards.
    /// </summary>
    private MenuFadeHandler menuFade => _menuFade ?? (_menuFade = GetComponent<MenuFadeHandler>());

    protected void Start()
    {
        base.Start(); 
       
        // - my listeners
        GameManager.Instance.OnBallFire += UpdateBallsLeft;
        GameManager.Instance.OnScoreChange += UpdateScore;
        GameManager.Instance.OnTargetsLeftChange += UpdateProgressBar;
        GameManager.Instance.OnExtraBallBonus += ExtraBallBonusAppear;
        GameManager.Instance.OnInitialTouch += HideTutorial;
        GameManager.Instance.OnPinataStarted += OnPinataStarted;
        GameManager.Instance.OnFinalizeLevel += OnFinalizeLevel;
        GameManager.Instance.OnAutoModeEnter += OnAutoModeEnter;
        GameManager.Instance.OnAutoModeStart += OnAutoModeStart;

        // Shows the stored currency once when the HUD starts.
        OnCurrencyUpdate(UserDataManager.Instance.Currency);
        cg.alpha = 1f;
        
        menuFade.Appear(0);
        
        bool isBossLevel = LevelManager.Instance.IsBossLevel;
        // Both numbers are the stored level plus an offset: a stored CurrentLevel of 0 shows "1"
        // as current and "2" as next.
        currentLevelText.text = $"{UserDataManager.Instance.CurrentLevel + 1}";
        nextLevelText.text = $"{UserDataManager.Instance.CurrentLevel + 2}";

        if (isBossLevel) // 1 level for boss levels
        {
            bossPopupBG.color = LevelColorManager.Instance.GetBossLevelPopupBGColor();
            bossPopupText.color = LevelColorManager.Instance.GetBossLevelPopupTextColor();

            regularLevelsField.gameObject.SetActive(false);
            bossLevelField.gameObject.SetActive(true);

            // After 0.1 seconds, HandleBossIncoming sets the animator's IsBossLevel flag and plays
            // the whoosh.
            Invoke(nameof(HandleBossIncoming), 0.1f);
        }
        else //regular levels 'dotted indicator' setup
        {
            regularLevelsField.gameObject.SetActive(true);
            bossLevelField.gameObject.SetActive(false);

            int levelCount = SettingsManager.Settings.LevelsPerBoss;

            for (int i = 0; i < levelCount; i++)
            {
                Image levelDot = Instantiate(levelDotTemplate, levelDotsRoot);
                
                int segmentIndex = LevelManager.Instance.SegmentIndex;

                // Dots before SegmentIndex count as passed, the dot at it is the big current one,
                // and the rest are upcoming. Example: 4 levels with SegmentIndex 2 gives passed,
                // passed, current (big), next.
                if (segmentIndex > i)
                {
                    levelDot.sprite = levelDotSmall;
                    levelDot.color = LevelColorManager.Instance.GetLevelDotsPassedColor();
                }
                else if (segmentIndex == i)
                {
                    levelDot.sprite = levelDotBig;
                    levelDot.color = LevelColorManager.Instance.GetLevelDotsCurrentColor();
                }
                else
                {
                    levelDot.sprite = levelDotSmall;
                    levelDot.color = LevelColorManager.Instance.GetLevelDotsNextColor();
                }

            }

            // The boss icon at the end of the row gets the same tint as an upcoming level.
            bossIconRegularLevel.color = LevelColorManager.Instance.GetLevelDotsNextColor();

            // Rebuilds the layout immediately so the newly instantiated dots are positioned in
            // this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(regularLevelsField.GetComponent<RectTransform>());
        }
        
    }

    private void OnAutoModeEnter()
    {
        tutorial.FadeOut();
        autoModeTutorial.FadeIn();
    }

    private void OnAutoModeStart()
    {
        autoModeTutorial.FadeOut();
    }

    private void OnCurrencyUpdate(double currency)
    {
        currentRubyText.text = currency.ToString("F0");
    }
    
    private void OnFinalizeLevel()
    {
        // Shrinks the skip button away and brings the balls-left counter back to full size after
        // OnPinataStarted shrank it to zero.
        skipButton.transform.DOScale(0f, 0.25f).SetEase(Ease.InSine).Play();
        ballsLeftContainer.transform.DOScale(1f, 0.25f).SetEase(Ease.OutSine).Play();
    }

    private void OnPinataStarted()
    {
        // Hides the auto-mode group, skip button and balls-left counter before the bonus popup
        // plays.
        autoModeGroup.transform.DOScale(0f, 0.25f).SetEase(Ease.InSine).Play();
        skipButton.transform.DOScale(0f, 0.25f).SetEase(Ease.InSine).Play();
        ballsLeftContainer.transform.DOScale(0f, 0.25f).SetEase(Ease.InSine).Play();
        
        HandlePinataIncoming();

        bossIconBossLevel.transform
            .DOScale(0f, 0.25f).SetEase(Ease.InSine)
            .OnComplete(() =>
            {
                bossIconBossLevel.gameObject.SetActive(false);
            })
            .Play();

        // The label shrinks to zero, its text and colour switch to the bonus version at that
        // moment, then it grows back, so the change is never visible mid-swap.
        DOTween.Sequence()
            .Append(bossLevelText.transform.DOScale(0f, 0.25f).SetEase(Ease.InSine).OnComplete(ChangeBossLevelTextToBonusLevel))
            .Append(bossLevelText.transform.DOScale(1f, 0.25f).SetEase(Ease.OutSine))
            .Play();
    }

    private void ChangeBossLevelTextToBonusLevel()
    {
        bossLevelText.text = "BONUS LEVEL!";
        bossLevelText.color = bonusLevelTextColor;
    }
    
    public void HandleBossIncoming()
    {
        // The animator receives the flag in both cases; the whoosh plays only on boss levels.
        bossIncoming.SetBool("IsBossLevel", LevelManager.Instance.IsBossLevel);
        
        if (LevelManager.Instance.IsBossLevel)
        {
            SoundManager.PlaySound(AudioTypes.WooshInOut);
        }
    }

    public void HandlePinataIncoming()
    {
        bossPopupText.text = "BONUS LEVEL!";
        bossIncoming.Play("BossIncoming");
        // After 1.5 seconds PinataIncomingAnimationFinished raises
        // GameManager.OnPinataIncomingEnd, if it has listeners.
        Invoke(nameof(PinataIncomingAnimationFinished), 1.5f);
        SoundManager.PlaySound(AudioTypes.WooshInOut);
    }
    
    private void PinataIncomingAnimationFinished()
    {
        GameManager.Instance.OnPinataIncomingEnd?.Invoke();
    }

    private void UpdateBallsLeft(int balls)
    {
        ballsLeftText.text = $"x{balls}";
    }

    private void UpdateScore(int score)
    {
        scoreText.text = $"{score}";
    }

    private void UpdateProgressBar(int targetsLeft)
    {
        int totalTargets = LevelHandler.Instance.TargetCount;
        
        // Fill runs from 0.01 with all targets left to 1 with none left. Example: 5 of 20 left
        // gives Lerp(1, 0.01, 0.25) = 0.7525.
        float progress = Mathf.Lerp(1f, 0.01f, ((float)targetsLeft / totalTargets));

        progressBarFill.fillAmount = progress;

        // Once no targets remain, the next-level indicator switches to the flipped background and
        // its text turns white.
        if (targetsLeft <= 0)
        {
            nextLevelIndicatorBG.sprite = currentLevelIndicatorBGFlipped;
            nextLevelText.color = Color.white;
        }
        
        // The handle sits the same fraction of the way between the current and next level
        // indicators.
        progressBarHandle.transform.SetX(Mathf.Lerp(currentLevelIndicatorBG.transform.position.x,
                                                    nextLevelIndicatorBG.transform.position.x,
                                                    progress));
    }

    private void ExtraBallBonusAppear(int score)
    {
        ExtraBallBonus.ScoreTextAt(extraBallBonusPos, score);
        SoundManager.PlaySound(AudioTypes.CountingBalls);
    }

    public void ShowSkipButton()
    {
        skipButton.SetActive(true);
    }
    
    private void HideTutorial()
    {
        if (isTutorialActive)
        {
            isTutorialActive = false;
            tutorial.FadeOut();
        }
    }

    public void OnSkipButtonTap()
    {
        // Does nothing when no rewarded video is ready or the level has already ended.
        if (!ElteFen.HasRewardedVideo())
        {
            return;
        }

        if (GameManager.Instance.IsLevelEnded)
        {
            return;
        }
        
        // The timer is saved and the ad flag raised before the video starts; the callback settles
        // both.
        EventsHandler.Instance.SaveElapsedSeconds();
        GameManager.Instance.IsAdInProgress = true;
        ElteFen.ShowRewardedVideo((completed) =>
        {
            // On completion the level is skipped and the flag is not cleared here; otherwise the
            // timer resumes and the flag clears.
            if (completed)
            {
                GameManager.Instance.SkipLevel();
            }
            else
            {
                EventsHandler.Instance.ContinueTimer();
                GameManager.Instance.IsAdInProgress = false;
            }
        });
    }

    public void ExtraBallsButtonTap()
    {
        if (!ElteFen.HasRewardedVideo())
        {
            return;
        }

        if (GameManager.Instance.IsLevelEnded)
        {
            return;
        }
        
        EventsHandler.Instance.SaveElapsedSeconds();
        GameManager.Instance.IsAdInProgress = true;        ElteFen.ShowRewardedVideo((completed) =>
        {
            // Two extra balls are added only when the video completed; the timer and ad flag are
            // restored either way.
            if (completed)
            {
                GameManager.Instance.AddExtraBall(2);
            }
            EventsHandler.Instance.ContinueTimer();
            GameManager.Instance.IsAdInProgress = false;
        });
    }
}
