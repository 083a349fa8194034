/*
 * Handles the main menu buttons. Each one plays a click sound, then starts the game, opens a
 * popup, starts the no-ads purchase or shows the leaderboard; the VIP button only plays the sound.
 * Start writes "LVL. n", where n is the stored level plus one, and hides the leaderboard button.
 */
using System.Collections;
using GarnoNo;
using GarnoNo.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIHandler : BaseUIHandler
{
    [SerializeField] private UIHandler uiHandler;
    [SerializeField] private TextMeshProUGUI playLevelText;
    [SerializeField] private GameObject leaderboardButton;
    
    protected void Start()
    {
        playLevelText.text = $"LVL. {UserDataManager.Instance.CurrentLevel + 1}";
        // Hidden at start, but OnStatsButtonClick still opens the leaderboard if invoked.
        leaderboardButton.SetActive(false);
    }

    public void OnPlayButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        StartCoroutine(StartGameRoutine());
    }

    /// <summary>
    /// Waits for the duration that TransitionTo returns for the switch to the Loading UI, then
    /// loads GameScene. This way the scene load begins only after the transition has played.
    /// </summary>
    private IEnumerator StartGameRoutine()
    {
        float waitTime = uiHandler.TransitionTo(UIHandlerType.Loading);
        yield return new WaitForSeconds(waitTime);
        LoadingManager.Instance.LoadScene("GameScene");
    }

    public void OnVipButtonClicked()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
    }

    public void OnNoAdsButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        PurchaseManager.Purchase(PurchaseTypes.NoAds);
    }

    public void OnStatsButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        GameCenterManager.Instance.ShowLeaderboard();
    }

    public void OnShopButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        
        PopupMarket popup = GarnoNo.Popup.PopupManager.Instance.Show<PopupMarket>();
        // The market popup is initialized right after Show returns it.
        popup.Init();
    }
    
    public void OnIapMarketButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);

        PopupIapMarket popup = GarnoNo.Popup.PopupManager.Instance.Show<PopupIapMarket>();
        popup.Init();
    }

    public void OnSpinReadyButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        
        GarnoNo.Popup.PopupManager.Instance.Show<PopupDailySpin>();
    }
}
