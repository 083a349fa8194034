/*
 * Builds the ball and pattern market popup with tiles taken from the object pool. It refreshes
 * every tile when rewarded-video availability changes or the premium pack is bought, and it
 * switches between the ball and pattern tabs. Init must run before any refresh, since it creates
 * the tile lists. The close button returns the tiles to the pool, and Close removes the event
 * subscriptions made in Init.
 */
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Popup;
using UnityEngine;

public class PopupMarket : PopupBase
{
    [SerializeField] private Transform ballsMarketContent;
    [SerializeField] private Transform patternMarketContent;

    [SerializeField] private GameObject ballsMarketRoot;
    [SerializeField] private GameObject patternMarketRoot;

    [SerializeField] private GameObject ballSelectedButton;
    [SerializeField] private GameObject ballUnselectedButton;
    
    [SerializeField] private GameObject patternSelectedButton;
    [SerializeField] private GameObject patternUnselectedButton;

    private List<BallMarketItem> ballMarketItems;
    private List<PatternMarketItem> patternMarketItems;

    public void Init()
    {
        PurchaseManager.Instance.OnPurchaseComplete += OnPurchaseComplete;
        ElteFen.OnRewardedAvailabilityChanged += OnRewardedAvailabilityChanged;
        ballMarketItems = new List<BallMarketItem>();
        var balls = MarketManager.Instance.GetAllBalls();
        foreach (var ball in balls)
        {
            // Each tile is taken from the pool and given a back reference to this market, which it
            // uses to ask for full refreshes.
            var item = ObjectPooler.Instance.GetPooledObject<BallMarketItem>();
            item.Market = this;
            item.Initialize(ball);
            ballMarketItems.Add(item);
            // Passing false keeps the tile's local layout values instead of preserving its world
            // position under the new parent.
            item.transform.SetParent(ballsMarketContent, false);
            item.transform.localScale = Vector3.one;
        }

        patternMarketItems = new List<PatternMarketItem>();
        var patterns = MarketManager.Instance.GetSecretPatterns();
        foreach (var pattern in patterns)
        {
            // Secret patterns get a tile only once they are unlocked, and they are added before
            // the regular ones, so they appear first in the list.
            if (pattern.IsUnlocked)
            {
                var item = ObjectPooler.Instance.GetPooledObject<PatternMarketItem>();
                item.Market = this;
                item.Initialize(pattern);
                patternMarketItems.Add(item);
                item.transform.SetParent(patternMarketContent, false);
                item.transform.localScale = Vector3.one;
            }


        }

        patterns = MarketManager.Instance.GetRegularPatterns();
        foreach (var pattern in patterns)
        {
            var item = ObjectPooler.Instance.GetPooledObject<PatternMarketItem>();
            item.Market = this;
            item.Initialize(pattern);
            patternMarketItems.Add(item);
            item.transform.SetParent(patternMarketContent, false);
            item.transform.localScale = Vector3.one;
        }
        
        // The pattern tab starts hidden, and ActivateMarket switches the tabs later.
        patternMarketRoot.SetActive(false);
    }

    public override void Show(float animationDuration = 0.25f)
    {
        base.Show(animationDuration);
        SoundManager.PlaySound(AudioTypes.WooshSmall, 1.5f);
    }

    private void OnRewardedAvailabilityChanged(bool obj)
    {
        RefreshMarket();
    }

    private void OnPurchaseComplete(PurchaseTypes type)
    {
        // Only the premium pack changes the market tiles, so other purchases are ignored.
        if (type == PurchaseTypes.PremiumPack)
        {
            RefreshMarket();
        }
    }

    public void RefreshMarket()
    {
        foreach (var item in ballMarketItems)
        {
            item.RefreshUI();
        }

        foreach (var item in patternMarketItems)
        {
            item.RefreshUI();
        }
    }

    public void OnCloseButtonPress()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 1.5f);
        foreach (var item in ballMarketItems)
        {
            // Tiles go back under the pooler before deactivation, so they are not destroyed with
            // this popup.
            item.transform.SetParent(ObjectPooler.Instance.transform);
            item.Deactivate();
        }

        foreach (var item in patternMarketItems)
        {
            item.transform.SetParent(ObjectPooler.Instance.transform);
            item.Deactivate();
        }
        Close();
    }

    public void OnBallButtonPress()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 1.7f);
        ActivateMarket(true);
    }
    
    public void OnPatternButtonPress()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 1.7f);
        ActivateMarket(false);
    }

    private void ActivateMarket(bool isBall)
    {
        // Each tab has a selected and an unselected button, and exactly one of each pair is shown.
        ballSelectedButton.SetActive(isBall);
        ballUnselectedButton.SetActive(!isBall);
        patternSelectedButton.SetActive(!isBall);
        patternUnselectedButton.SetActive(isBall);
        
        ballsMarketRoot.SetActive(isBall);
        patternMarketRoot.SetActive(!isBall);
    }
    
    public override void Close(float delay = 0f)
    {
        PurchaseManager.Instance.OnPurchaseComplete -= OnPurchaseComplete;
        ElteFen.OnRewardedAvailabilityChanged -= OnRewardedAvailabilityChanged;
        base.Close(delay);
    }
}
