/*
 * Drives the level-complete screen. Start records the level number to display, subscribes
 * UpdateScores to GameManager.OnLevelComplete, then starts hidden through the fade handler.
 * UpdateScores fills the score, best-score and level labels and stores whether a new best was
 * reached. AppearCompleted then plays or kills the score animation based on that stored flag. The
 * buttons either advance to the next level or open the daily spin popup.
 */
using DG.Tweening;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelCompletedUIHandler : BaseUIHandler
{
    private MenuFadeHandler _menuFade;
    [SerializeField] private Image newBestCrownIcon;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI highScoreText;
    [SerializeField] private TextMeshProUGUI currentScoreText;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private GameObject highScoreGroup;
    [SerializeField] private RectTransform scoreGroup;
    [SerializeField] private UIConfettiHandler confettiHandler;
    [SerializeField] private DOTweenAnimation scoreAnimation;
    private bool isHighScore;

    private MenuFadeHandler menuFade => _menuFade ?? (_menuFade = GetComponent<MenuFadeHandler>());

    private int currentLevelNumber;
    
    protected void Start()
    {
        // Read once here; UpdateScores uses this copy, so the label shows the level as it was at
        // Start, plus one.
        currentLevelNumber = UserDataManager.Instance.CurrentLevel + 1;
        
        GameManager.Instance.OnLevelComplete += UpdateScores;
        
        base.Start();
        
        menuFade.Disappear(true);
    }

    private void UpdateScores(bool isHighScore)
    {
        this.isHighScore = isHighScore;
        int score = GameManager.Instance.FinalScore;
        // The high score is rounded to a whole number, e.g. 99.6 shows as 100.
        int highScore = Mathf.RoundToInt(UserDataManager.Instance.HighScore);

        scoreText.text = isHighScore ? "NEW BEST !" : "SCORE";

        if (isHighScore)
        {
            // A new best moves the group's top edge down by 50 units; each such call subtracts
            // another 50.
            scoreGroup.offsetMax = new Vector2(scoreGroup.offsetMax.x, scoreGroup.offsetMax.y - 50);
        }

        highScoreText.text = highScore.ToString();
        currentScoreText.text = score.ToString();

        // The separate best-score row is hidden when the current score is itself the new best.
        highScoreGroup.SetActive(!isHighScore);
        
        levelText.text = $"LEVEL {currentLevelNumber}";
    }

    public void OnNextLevelButtonTap()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick);
        GameManager.Instance.NextLevel();
    }

    public void OnDailySpinButton()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick);
        PopupManager.Instance.Show<PopupDailySpin>();
    }

    public override void AppearStarted()
    {
        base.AppearStarted();
    }

    public override void AppearCompleted()
    {
        base.AppearCompleted();

        // isHighScore stays false until UpdateScores runs, so an appearance before then kills the
        // animation.
        if (isHighScore)
        {
            scoreAnimation.DOPlay();
        }
        else
        {
            scoreAnimation.DOKill();
        }
    }
}
