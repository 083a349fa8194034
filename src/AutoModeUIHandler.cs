/*
 * Drives the auto-mode power meter and the swap between a video-fill button and an auto-mode
 * button. Start subscribes to GameManager events and fills the indicator with the ratio of stored
 * power to the configured maximum. When the meter is full, ChangeToReady animates from the video
 * button to the auto button and then starts a looping pulse on this object's transform. Entering
 * auto mode recolors the indicator and stops the pulse. Ending it re-reads power and animates back
 * through ChangeToNotReady. The isAutoModeActive and isAutoModeReady flags keep the ready
 * transition from running again while it is already ready or active.
 */
using DG.Tweening;
using GarnoNo;
using GarnoNo.Framework;
using UnityEngine;
using UnityEngine.UI;

public class AutoModeUIHandler : RGMonoBehaviour
{
    [SerializeField]
    private Image indicatorImage;
    [SerializeField]
    private Button videoFillButton;
    [SerializeField]
    private Button autoModeButton;

    private bool isAutoModeActive = false;
    private bool isAutoModeReady = false;
    private bool isReadyAnimationActive = false;
    private Tween currentTween;

    void Start()
    {
        GameManager.Instance.OnAutoModePowerChange += OnAutoModePowerChange;
        GameManager.Instance.OnAutoModeEnter += OnAutoModeEnter;
        GameManager.Instance.OnAutoModeEnd += OnAutoModeEnd;
        GameManager.Instance.OnStateChange += OnStateChange;
        GameManager.Instance.OnFinalTargetHit += OnFinalTargetHit;
        
        // Integer power is divided by a float maximum, so 30 of 40 gives a fill of 0.75. Clamping
        // keeps an overfilled value, such as the max + 1 from a video reward, at a full bar.
        var powerRatio = UserDataManager.Instance.AutoModePower / (float)SettingsManager.Settings.AutoModeMaxPower;
        indicatorImage.fillAmount = Mathf.Clamp01(powerRatio);

        // If the meter is already full when the scene starts, the ready state is applied directly,
        // without the shrink-and-grow sequence.
        if (powerRatio >= 1) 
        {
            isAutoModeReady = true;
            videoFillButton.gameObject.SetActive(false);
            autoModeButton.gameObject.SetActive(true);
            indicatorImage.color = SettingsManager.Settings.AutoModeReadyColor;
            StartReadyAnimation();
        }
    }

    /// <summary>
    /// Only the end of ChangeToReady sets this button interactable again.
    /// </summary>
    private void OnFinalTargetHit() 
    {
        autoModeButton.interactable = false;
    }
    void Update()
    {
    }

    /// <summary>
    /// Game over, level complete and pinata wait only stop the pulse. Other states are ignored, and
    /// the buttons are left as they are.
    /// </summary>
    private void OnStateChange(GameStates state) {
        switch(state) {
            case GameStates.GameOver:
            case GameStates.LevelCompleted:
            case GameStates.PinataWait:
                StopReadyAnimation();
                break;
        }
    }

    private void OnAutoModePowerChange() 
    {
        var powerRatio = UserDataManager.Instance.AutoModePower / (float)SettingsManager.Settings.AutoModeMaxPower;
        indicatorImage.fillAmount = Mathf.Clamp01(powerRatio);

        // Both flags must be false, so repeated power events at full, or during auto mode, do not
        // restart the transition.
        if (!isAutoModeActive && !isAutoModeReady && powerRatio >= 1) 
        {
            ChangeToReady();
        }
    }

    private void ChangeToReady() 
    {
        isAutoModeReady = true;
        // The video button stays unclickable for the whole swap, so it cannot be pressed during
        // the animation.
        videoFillButton.interactable = false;
        // The two 0.25 s steps run one after another. The video button shrinks to 0, and its
        // completion swaps the buttons and sets the ready color. The auto button then grows to 1,
        // and it becomes clickable with the pulse starting only after 0.5 s in total.
        DOTween.Sequence()
            .Append(videoFillButton.transform.DOScale(0, 0.25f).SetEase(Ease.InBack).OnComplete(()=> {
                videoFillButton.gameObject.SetActive(false);
                autoModeButton.gameObject.SetActive(true);
                autoModeButton.interactable = false;
                indicatorImage.color = SettingsManager.Settings.AutoModeReadyColor;
            }))
            .Append(autoModeButton.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
            .OnComplete(() => {
                autoModeButton.interactable = true;
                StartReadyAnimation();
            }).Play();
    }

    private void StartReadyAnimation() 
    {
        isReadyAnimationActive = true;
        // A loop count of -1 makes the scale yo-yo between the current scale and 1.2 with no end.
        // The tween is kept so StopReadyAnimation can kill it.
        currentTween = transform.DOScale(1.2f, 0.25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutSine).Play();
    }

    private void StopReadyAnimation() 
    {
        // The flag makes repeated stops harmless. When no pulse is running, the scale is left
        // untouched.
        if (isReadyAnimationActive) 
        {
            isReadyAnimationActive = false;
            if (currentTween != null && currentTween.active) 
            {
                currentTween.Kill();
            }
            // Killing the tween mid-loop leaves the scale somewhere between 1 and 1.2, so it is
            // reset explicitly.
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Mirrors ChangeToReady: the auto button shrinks, the buttons swap and the not-ready color is
    /// set, then the video button grows and becomes clickable after 0.5 s.
    /// </summary>
    private void ChangeToNotReady() 
    {
        isAutoModeReady = false;
        autoModeButton.interactable = false;
        DOTween.Sequence()
            .Append(autoModeButton.transform.DOScale(0, 0.25f).SetEase(Ease.InBack).OnComplete(()=> {
                autoModeButton.gameObject.SetActive(false);
                videoFillButton.gameObject.SetActive(true);
                videoFillButton.interactable = false;
                indicatorImage.color = SettingsManager.Settings.AutoModeNotReadyColor;
            }))
            .Append(videoFillButton.transform.DOScale(1, 0.25f).SetEase(Ease.OutBack))
            .OnComplete(() => {
                videoFillButton.interactable = true;
                StopReadyAnimation();
            }).Play();
    }

    public void OnVideoFillButtonClick() 
    {
        // Rewarded videos are offered only during gameplay; clicks in other states do nothing.
        if (GameManager.Instance.CurrentState == GameStates.Gameplay) 
        {
            ElteFen.ShowRewardedVideo((completed) => 
            {
                if (completed) 
                {
                    // Setting the power one above the maximum makes the ratio exceed 1, so the
                    // meter reads as full.
                    UserDataManager.Instance.AutoModePower = SettingsManager.Settings.AutoModeMaxPower + 1;
                    ElteFen.TrackCustomEvent("6sd705");
                }
            });
        }
    }
    
    public void OnAutoModeButtonClick() 
    {
        // Requires gameplay and a ready meter. Invoking the event also runs this handler's own
        // OnAutoModeEnter along with the other subscribers.
        if (GameManager.Instance.CurrentState == GameStates.Gameplay && isAutoModeReady) 
        {
            GameManager.Instance.OnAutoModeEnter?.Invoke();
        }
    }

    private void OnAutoModeEnter() 
    {
        indicatorImage.color = SettingsManager.Settings.AutoModeActiveColor;
        isAutoModeActive = true;
        // Clearing ready here means the meter must refill before the auto button can be used
        // again.
        isAutoModeReady = false;
        StopReadyAnimation();
    }

    private void OnAutoModeEnd() 
    {
        isAutoModeActive = false;
        
        // The active flag is cleared first so this refresh updates the fill and is not blocked by
        // the active check.
        OnAutoModePowerChange();
        ChangeToNotReady();
    }
}
