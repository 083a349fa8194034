/*
 * Shows one ball entry in the market. Initialize stores the BallDetails, and RefreshElements hides
 * every state object before showing the one that matches Details.State, filling in the price or
 * remaining video count and the cannot-afford cover. Buying, watching enough videos and the
 * social-follow button all end in Details.UnlockBall followed by OnUnlockedClick, which selects
 * the ball and refreshes the whole market. Buying goes through a confirmation popup whose
 * OnConfirm event calls OnBuy.
 */
using System.Collections;
using DG.Tweening;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;

public class BallMarketItem : MarketItem
{
    [SerializeField]
    private GameObject premiumPackObj;
    [SerializeField]
    private Image ballIcon;

    public BallDetails Details { get; private set; }
    public void Initialize(BallDetails setup)
    {
        Details = setup;

        RefreshUI(true);
    }

    public void RefreshUI(bool isInitial = false)
    {
        RefreshElements();
        
        // Records the state just displayed in the inherited previousState field.
        previousState = Details.State;
    }

    private void RefreshElements()
    {
        // Everything is reset first so only the current state's elements show; a state not handled
        // by the switch leaves all of them hidden.
        selectedObj.SetActive(false);
        unlockedObj.SetActive(false);
        buyObj.SetActive(false);
        cannotAffordObj.SetActive(false);
        watchObj.SetActive(false);
        premiumPackObj.SetActive(false);
        followRubyObj.SetActive(false);
        rubyGroup.alpha = 1;
        rubyGroup.gameObject.SetActive(false);

        buyButton.interactable = true;

        var icon = Details.MarketIcon;
        var wiggleIcon = false;

        switch (Details.State)
        {
            case MarketState.Selected:
                selectedObj.SetActive(true);
                break;
            case MarketState.Unlocked:
                unlockedObj.SetActive(true);
                break;
            case MarketState.Buy:
                rubyGroup.gameObject.SetActive(true);
                buyObj.SetActive(true);
                rubyAmountText.text = Details.Price.ToString();

                // The cover shows only when the price is strictly greater than the currency, so an
                // exact match counts as affordable.
                if (Details.Price > UserDataManager.Instance.Currency)
                {
                    cannotAffordObj.SetActive(true);
                }

                break;
            case MarketState.Watch:
                watchObj.SetActive(true);
                // Shows the videos still needed; a price of 3 with 1 watched displays "x2".
                videoAmountText.text = $"x{Details.VideoWatchPrice-Details.WatchedVideos}";
                // The cover appears when no rewarded video is available to watch.
                cannotAffordObj.SetActive(!ElteFen.HasRewardedVideo());
                break;
            case MarketState.FollowRuby:
                followRubyObj.SetActive(true);
                // Only the FollowRuby state makes the icon wiggle; every other state stops the
                // animation.
                wiggleIcon = true;
                break;
            case MarketState.PremiumPack:
                premiumPackObj.SetActive(true);
                break;
        }

        ballIcon.sprite = icon;
        
        if (wiggleIcon)
            imageHandler.StartAnimation();
        else
            imageHandler.StopAnimation();
    }

    public void OnUnlockedClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick,2f);
        MarketManager.Instance.SelectBall(Details.Id);
        RefreshMarket();
    }

    public void OnBuyClick()
    {
        // Affordability is checked before the popup and again in OnBuy, because currency can
        // change while the popup is open.
        if(Details.CanAfford)
        {
            var confirmation = PopupManager.Instance.Show<PopupBallConfirmation>(0,false);
            confirmation.Icon = Details.MarketIcon;
            confirmation.Price = Details.Price;
            confirmation.OnConfirm += OnBuy;
            confirmation.Init();
        }
        else
        {
            OnCannotAffordClick();
        }
    }

    void OnBuy()
    {
        if (Details.CanAfford)
        {
            // The price is deducted by adding its negative.
            UserDataManager.Instance.AddCurrency(-Details.Price,false);
            PlayUnlockSound();
            Details.UnlockBall();
            OnUnlockedClick();
        }
    }

    public void OnWatchClick()
    {
        ElteFen.ShowRewardedVideo((result) =>
        {
            if(result)
                RewardedVideoSuccess();
        });
    }

    void RewardedVideoSuccess()
    {
        // Only videos that report completion are counted.
        Details.WatchedVideos++;

        // The ball unlocks once the count reaches the price; the >= also covers any count past it.
        if (Details.WatchedVideos >= Details.VideoWatchPrice)
        {
            PlayUnlockSound();
            Details.UnlockBall();
            OnUnlockedClick();
        }

        // Refreshes the entry so the remaining count updates even when the ball does not unlock.
        RefreshUI();
    }

    public void OnMelreLiaClick()
    {
        // Opens a profile through the Instagram app URL scheme, and the coroutine then grants the
        // ball without checking whether the profile opened.
        Application.OpenURL("instagram://user?username=garnonotudio");
        StartCoroutine(GiveInstagramRewardCoroutine());
    }

    IEnumerator GiveInstagramRewardCoroutine()
    {
        yield return new WaitForSeconds(0.2f);
        PlayUnlockSound();
        Details.UnlockBall();
        OnUnlockedClick();
    }

    void RefreshMarket()
    {
        Market.RefreshMarket();
    }
    
    public void OnCannotAffordClick()
    {
        SoundManager.PlaySound(AudioTypes.Locked);
        // Shakes the entry up to 30 degrees around z for 0.3 s with vibrato 50 and randomness 20,
        // fading the shake out.
        transform.DOShakeRotation(0.3f,new Vector3(0,0,30),50,20,true).SetEase(Ease.Linear).Play();
    }

    public void OnPremiumClick()
    {
        var popup = PopupManager.Instance.Show<PopupIapMarket>(0,false);
        popup.Init();
    }

    void PlayUnlockSound()
    {
    }

    public override void CleanUp()
    {
    }

    public override void Init()
    {
    }
}
