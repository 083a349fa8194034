/*
 * Runs the daily fortune wheel popup. It offers a free spin when one is available, and otherwise a
 * countdown plus a rewarded spin. Start sets the first layout and subscribes to events, and a
 * coroutine polls every 0.2 seconds to refresh the countdown. When the free spin becomes
 * available, that coroutine swaps the buttons in. Taps hide the buttons and spin the wheel, and
 * OnSpinEnded brings back the buttons that match the availability at that moment.
 */
using System;
using System.Collections;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Popup;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PopupDailySpin : PopupBase
{
    [SerializeField] private TextMeshProUGUI timeRemaining;

    [SerializeField] private Button spinButton;
    [SerializeField] private Button spinNowButton;
    [SerializeField] private FortuneWheel fortuneWheel;
    [SerializeField] private GameObject closeButton;

    TimeSpan remainingTime;
    private float popTime = 0.2f;
    /// <summary>
    /// Spacing between staggered pops; for example, the timer hides at 0, the spin-now button at
    /// 0.1 and the spin button shows at 0.2.
    /// </summary>
    private float delayStep = 0.1f;
    private bool firstRun = true;

    public void OnCloseButtonTap()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 1.5f);
        Close();
    }

    private void Start()
    {
        fortuneWheel.OnSpinEnded += OnSpinEnded;
        UpdateTimeText();

        var isAvailable = FreeSpinCountdownManager.Instance.IsFreeSpinAvailable();
        // Either the free spin button is visible, or the countdown together with the spin-now
        // button is.
        timeRemaining.gameObject.SetActive(!isAvailable);
        spinButton.gameObject.SetActive(isAvailable);
        spinNowButton.gameObject.SetActive(!isAvailable);

        EnableSpinNowButton(ElteFen.HasRewardedVideo());
        // Keeps the spin-now button enabled only while a rewarded video is reported available;
        // OnDestroy removes this subscription.
        ElteFen.OnRewardedAvailabilityChanged += EnableSpinNowButton;
        StartCoroutine(UpdateRemainingTime());
    }

    public override void Show(float animationDuration = 0.25f)
    {
        base.Show(animationDuration);
        SoundManager.PlaySound(AudioTypes.WooshSmall);
        Invoke(nameof(PlayWheelWooshSound), 0.3f);
    }

    private void PlayWheelWooshSound()
    {
        SoundManager.PlaySound(AudioTypes.WooshOut);
    }

    public void PlayWheelAppearFinishSound()
    {
        SoundManager.PlaySound(AudioTypes.PinataExplode);
    }
    public void EnableSpinNowButton(bool val)
    {
        spinNowButton.interactable = val;
    }

    void HideElement(GameObject element, float delay)
    {
        // Killing running tweens first keeps a pending show from fighting this hide; the object is
        // deactivated only once it has shrunk to zero.
        DOTween.Kill(element.transform);
        element.transform.DOScale(0, popTime)
            .SetDelay(delay)
            .SetEase(Ease.InBack).OnComplete(() => { element.SetActive(false); });
    }

    void ShowElement(GameObject element, float delay)
    {
        element.SetActive(true);
        // Starting from scale zero makes the element pop from nothing up to full size.
        element.transform.localScale = Vector3.zero;
        DOTween.Kill(element.transform);
        element.transform.DOScale(1, popTime)
            .SetDelay(delay)
            .SetEase(Ease.OutBack);
    }

    void OnSpinEnded()
    {
        // The close button, hidden when the spin started, always returns here.
        ShowElement(closeButton, 0f);

        if (FreeSpinCountdownManager.Instance.IsFreeSpinAvailable())
        {
            ShowElement(spinButton.gameObject, 0f);
        }
        else
        {
            ShowElement(timeRemaining.gameObject, 0);
            ShowElement(spinNowButton.gameObject, delayStep);
        }
    }

    IEnumerator UpdateRemainingTime()
    {
        // Holds the availability seen on the previous poll, so the swap runs only on a poll where
        // availability was false before and is true now, and no spin is running.
        var ready = false;

        while (true)
        {
            yield return new WaitForSeconds(.2f);
            UpdateTimeText();
            if (!ready && FreeSpinCountdownManager.Instance.IsFreeSpinAvailable() &&
                !fortuneWheel.SpinInProgress)
            {
                HideElement(timeRemaining.gameObject, 0);
                HideElement(spinNowButton.gameObject, delayStep);
                // The spin button is shown only if it is not already active, which avoids
                // restarting its pop.
                if (!spinButton.gameObject.activeSelf)
                {
                    ShowElement(spinButton.gameObject, delayStep * 2);
                }
            }

            ready = FreeSpinCountdownManager.Instance.IsFreeSpinAvailable();
        }
    }

    void UpdateTimeText()
    {
        remainingTime = FreeSpinCountdownManager.Instance.TimeUntilFreeSpin();
        // Shows hours, minutes and seconds as two digits each, for example 1 h 5 m 9 s gives "01 :
        // 05 : 09".
        timeRemaining.text = remainingTime.Hours.ToString("D2") + " : " + remainingTime.Minutes.ToString("D2") + " : " +
                             remainingTime.Seconds.ToString("D2");
    }

    public void OnFreeSpinButtonTap()
    {
        // Ignores taps during a spin so the wheel and the countdown are not triggered twice.
        if (!fortuneWheel.SpinInProgress)
        {
            HideElement(closeButton, 0f);
            fortuneWheel.Spin();
            // Only this free path restarts the countdown; the rewarded spin below does not.
            FreeSpinCountdownManager.Instance.SetNextFreeSpinTime();
            FreeSpinCountdownManager.Instance.OnFreeSpinUsed?.Invoke();
            HideElement(spinButton.gameObject, 0f);
            HideElement(timeRemaining.gameObject, 0);
            HideElement(spinNowButton.gameObject, delayStep);
        }
    }

    public void OnSpinNowButtonTap()
    {
        if (!fortuneWheel.SpinInProgress)
        {
            // The close button is hidden before the video so the popup cannot be closed while it
            // plays.
            HideElement(closeButton, 0f);
            ElteFen.ShowRewardedVideo((completed) =>
            {
                if (completed)
                {
                    HideElement(closeButton, 0f);
                    ElteFen.TrackCustomEvent("gefnqc");
                    fortuneWheel.Spin();
                    HideElement(spinButton.gameObject, 0f);

                    HideElement(timeRemaining.gameObject, 0);
                    HideElement(spinNowButton.gameObject, delayStep);
                }
                else
                {
                    // If the video did not complete, the layout is rebuilt exactly as Start builds
                    // it.
                    ShowElement(closeButton, 0f);
                    var isAvailable = FreeSpinCountdownManager.Instance.IsFreeSpinAvailable();
                    timeRemaining.gameObject.SetActive(!isAvailable);
                    spinButton.gameObject.SetActive(isAvailable);
                    spinNowButton.gameObject.SetActive(!isAvailable);

                    EnableSpinNowButton(ElteFen.HasRewardedVideo());
                }
            });
        }
    }

    private void OnDestroy()
    {
        fortuneWheel.OnSpinEnded -= OnSpinEnded;
        ElteFen.OnRewardedAvailabilityChanged -= EnableSpinNowButton;
    }
}
