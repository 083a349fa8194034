/*
 * Drives one pattern tile in the market. Initialize stores the pattern's details and draws the
 * tile, and RefreshUI redraws it from the pattern's current state. Clicks route through buying
 * (via a confirmation popup), watching rewarded videos, or an external follow link. Each of these
 * ends by unlocking and selecting the pattern, and then asking the owning market to redraw every
 * tile.
 */
using System.Collections;
using DG.Tweening;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;

public class PatternMarketItem : MarketItem
{
    [SerializeField] private GameObject selectedIcon;
    [SerializeField] private Image patternIcon;
    [SerializeField] private Image secretIcon;
    
    public PatternDetails Details { get; private set; }

    public void Initialize(PatternDetails setup)
    {
        Details = setup;
        RefreshUI(true);
        // The secret badge is set only here, so a later state change does not update it.
        secretIcon.gameObject.SetActive(Details.UnlockType == UnlockType.Secret);
    }

    public void RefreshUI(bool isInitial = false)
    {
        RefreshElements();
        // Records the state just drawn, after RefreshElements has run.
        previousState = Details.State;
    }

    private void RefreshElements()
    {
        // Everything is switched off first so that only the objects of the current state end up
        // visible; a LockedSecret tile shows none of them.
        selectedObj.SetActive(false);
        selectedIcon.SetActive(false);
        unlockedObj.SetActive(false);
        buyObj.SetActive(false);
        cannotAffordObj.SetActive(false);
        watchObj.SetActive(false);
        followRubyObj.SetActive(false);
        rubyGroup.alpha = 1;
        rubyGroup.gameObject.SetActive(false);
        buyButton.interactable = true;
        var icon = Details.MarketIcon;
        var playAnimation = false;
        switch (Details.State)
        {
            case MarketState.Selected:
                selectedObj.SetActive(true);
                selectedIcon.SetActive(true);
                break;
            case MarketState.Unlocked:
                unlockedObj.SetActive(true);
                break;
            case MarketState.Buy:
                rubyGroup.gameObject.SetActive(true);
                buyObj.SetActive(true);
                rubyAmountText.text = Details.Price.ToString();
                // The overlay is only visual: the button stays interactable, and OnBuyClick checks
                // CanAfford again to choose between the popup and the shake.
                if (Details.Price > UserDataManager.Instance.Currency)
                {
                    cannotAffordObj.SetActive(true);
                }

                break;
            case MarketState.Watch:
                watchObj.SetActive(true);
                // Shows the videos still needed, for example VideoWatchPrice 3 with 1 watched
                // gives "x2".
                videoAmountText.text = $"x{(Details.VideoWatchPrice - Details.WatchedVideos).ToString()}";
                // The tile is greyed out while ElteFen.HasRewardedVideo returns false.
                cannotAffordObj.SetActive(!ElteFen.HasRewardedVideo());
                break;
            case MarketState.FollowRuby:
                followRubyObj.SetActive(true);
                playAnimation = true;
                break;
            case MarketState.LockedSecret:
                break;
        }

        patternIcon.sprite = icon;

        if (playAnimation)
        {
            imageHandler.StartAnimation();
        }
        else
        {
            imageHandler.StopAnimation();
        }
    }

    public void OnUnlockedClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2);
        MarketManager.Instance.SelectPattern(Details.Id);
        // Redraws every tile so the previously selected pattern loses its selected look.
        RefreshMarket();
    }

    public void OnBuyClick()
    {
        if (Details.CanAfford)
        {
            var popup = PopupManager.Instance.Show<PopupPatternConfirmation>();
            popup.Icon = Details.MarketIcon;
            popup.Price = Details.Price;
            // The confirmation popup calls OnBuy only if the player confirms, and closing it does
            // nothing.
            popup.OnConfirm += OnBuy;
            popup.Init();
        }
        else
        {
            OnCannotAffordClick();
        }
    }

    private void OnBuy()
    {
        // Affordability is checked again because currency can change while the popup is open.
        if (Details.CanAfford)
        {
            // Deducts the price by adding a negative amount, then unlocks the pattern and selects
            // it.
            UserDataManager.Instance.AddCurrency(-Details.Price);
            PlayUnlockSound();
            Details.UnlockPattern();
            OnUnlockedClick();
        }
    }

    public void OnWatchClick()
    {
        ElteFen.ShowRewardedVideo(result =>
        {
            if (result)
            {
                RewardedVideoSuccess();
            }
        });
    }

    private void RewardedVideoSuccess()
    {
        // The counter rises by one per completed video, and the pattern unlocks on the video that
        // reaches VideoWatchPrice.
        Details.WatchedVideos++;
        if (Details.WatchedVideos >= Details.VideoWatchPrice)
        {
            PlayUnlockSound();
            Details.UnlockPattern();
            OnUnlockedClick();
        }

        RefreshUI();
    }

    public void OnFollowRubyClick()
    {
        Application.OpenURL("instagram://user?username=examplestudio");
        // After a 0.2 second wait the coroutine unlocks and selects the pattern.
        StartCoroutine(GiveInstagramRewardCoroutine());
    }

    public void OnCannotAffordClick()
    {
        SoundManager.PlaySound(AudioTypes.Locked);
        // Shakes around the z axis for 0.3 seconds with strength 30, vibrato 50 and randomness 20.
        transform.DOShakeRotation(.3f, Vector3.forward * 30f, 50, 20f).SetEase(Ease.Linear).Play();
    }

    private IEnumerator GiveInstagramRewardCoroutine()
    {
        yield return new WaitForSeconds(.2f);
        PlayUnlockSound();
        Details.UnlockPattern();
        OnUnlockedClick();
    }

    private void RefreshMarket()
    {
        Market.RefreshMarket();
    }

    public override void CleanUp()
    {
    }

    public override void Init()
    {
    }

    private void PlayUnlockSound()
    {
    }
}
