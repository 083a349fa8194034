/*
 * Shows a reward sprite with an optional amount. When confirmed, it fires OnConfirm once,
 * registers notification consent and closes.
 */
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Popup;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupClaim : PopupBase
{
    public UnityAction OnConfirm;

    [SerializeField] private Image rewardImage;
    [SerializeField] private TextMeshProUGUI amountText;

    private bool isAmountless;

    public void SetValues(Sprite rewardSprite, int amount, bool isAmountless = false)
    {
        amountText.text = amount.ToString();
        rewardImage.sprite = rewardSprite;

        // With no amount, the sprite grows to 1.5 times its size to fill the space left by the
        // hidden number.
        if (isAmountless)
        {
            rewardImage.transform.localScale = Vector3.one * 1.5f;
            amountText.gameObject.SetActive(false);
        }
        else
        {
            rewardImage.transform.localScale = Vector3.one;
            amountText.gameObject.SetActive(true);
        }
    }

    public void OnConfirmButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        OnConfirm?.Invoke();
        // Clearing the callback after it runs keeps it from firing again if this popup instance is
        // shown later.
        OnConfirm = null;
        NotificationManager.RegisterNotificationConsent();
        Close();
    }

    public override void Show(float animationDuration = 0.25f)
    {
        base.Show(animationDuration);
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
    }
}
