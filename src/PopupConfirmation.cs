/*
 * Shows a price and an icon, then either closes or fires OnConfirm. Callers set Price and Icon
 * first and then call Init, which copies them into the UI.
 */
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupConfirmation : PopupBase
{
    public UnityAction OnConfirm;
    
    [SerializeField] private TextMeshProUGUI rubyAmountText;
    [SerializeField] private Image icon;

    public int Price { get; set; }
    public Sprite Icon { get; set; }
    
    public void Init()
    {
        // Reads the properties at call time, so Init must come after both have been set.
        rubyAmountText.text = Price.ToString();
        icon.sprite = Icon;
    }

    public void OnCloseButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 1.5f);
        // Closing this way skips OnConfirm entirely.
        Close();
    }

    public void OnConfirmButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        SoundManager.PlaySound(AudioTypes.Buy);
        // The buy sound plays before the callback runs, whether or not the callback completes the
        // purchase.
        OnConfirm?.Invoke();
        Close();
    }

    public override void Show(float animationDuration = 0.25f)
    {
        base.Show(animationDuration);
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
    }
}
