/*
 * Lists in-app purchases and a rewarded currency offer. Init subscribes to purchase completion and
 * fills the prices and button states, and Close removes that subscription. A completed purchase
 * disables the matching buttons. Watching a rewarded video adds 75 currency.
 */
using DG.Tweening;
using UnityEngine;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Popup;
using TMPro;
using UnityEngine.UI;

public class PopupIapMarket : PopupBase
{
    [SerializeField] private Button noAdsButton;
    [SerializeField] private Button premiumPackButton;

    [SerializeField] private TextMeshProUGUI noAdsPriceText;
    [SerializeField] private TextMeshProUGUI hearts10PriceText;
    [SerializeField] private TextMeshProUGUI premiumBuyNowText;
    [SerializeField] private TextMeshProUGUI premiumPriceText;
    [SerializeField] private TextMeshProUGUI premiumBeforePriceText;
    [SerializeField] private DOTweenAnimation buyButtonAnimation;

    public void Init()
    {
        PurchaseManager.Instance.OnPurchaseComplete += OnPurchaseComplete;
        RefreshPrices();
        // Prices are written first because RefreshNoAdsButton may replace the no-ads price text
        // with "PURCHASED".
        RefreshNoAdsButton();
        RefreshPremiumPackButton();
    }

    public override void Show(float animationDuration = 0.25f)
    {
        base.Show(animationDuration);
        SoundManager.PlaySound(AudioTypes.WooshSmall, 1.5f);
    }

    private void OnPurchaseComplete(PurchaseTypes type)
    {
        switch (type)
        {
            case PurchaseTypes.NoAds:
                RefreshNoAdsButton();
                break;
            case PurchaseTypes.PremiumPack:
                // The premium pack also counts as no-ads, so both buttons are refreshed.
                RefreshNoAdsButton();
                RefreshPremiumPackButton();
                break;
        }
    }

    private void RefreshNoAdsButton()
    {
        // Either purchase disables the no-ads button; these refreshes only ever disable a button
        // and never enable one.
        var isPurchased = PurchaseManager.IsNoAdsPurchased || PurchaseManager.IsPremiumPackPurchased;
        if (isPurchased)
        {
            noAdsButton.interactable = false;
            noAdsPriceText.text = "PURCHASED";
        }
    }

    private void RefreshPrices()
    {
        noAdsPriceText.text = PurchaseManager.GetPriceTextOfProduct(PurchaseTypes.NoAds);
        hearts10PriceText.text = PurchaseManager.GetPriceTextOfProduct(PurchaseTypes.Hearts10);
        premiumPriceText.text = PurchaseManager.GetPriceTextOfProduct(PurchaseTypes.PremiumPack);
        var premiumPackPrice = PurchaseManager.GetPriceOfProduct(PurchaseTypes.PremiumPack);
        var symbol = PurchaseManager.GetCurrencySymbolOfProduct(PurchaseTypes.PremiumPack);
        // Shows a struck-through reference price of 3.7 times the real one, for example 4.99 gives
        // 18.46 with two decimals.
        premiumBeforePriceText.text = $"{symbol}<s>{(premiumPackPrice * 3.7f).ToString("F2")}";
    }

    private void RefreshPremiumPackButton()
    {
        var isPurchased = PurchaseManager.IsPremiumPackPurchased;
        if (isPurchased)
        {
            premiumPackButton.interactable = false;
            premiumBuyNowText.text = "PURCHASED";
            // Stops the attention animation on the buy button once the pack is owned.
            buyButtonAnimation.DOKill();
        }
    }

    public void OnCloseButtonPress()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 1.5f);
        Close();
    }

    public void OnPremiumBuyButtonClick()
    {
        PurchaseManager.Purchase(PurchaseTypes.PremiumPack);
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
    }

    public void OnNoAdsButtonClick()
    {
        PurchaseManager.Purchase(PurchaseTypes.NoAds);
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
    }

    public void OnHeartsButtonClick()
    {
        PurchaseManager.Purchase(PurchaseTypes.Hearts10);
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
    }

    public void OnRubyButtonClick()
    {
        SoundManager.PlaySound(AudioTypes.ButtonClick, 2f);
        ElteFen.ShowRewardedVideo((result) =>
        {
            if (result)
            {
                RewardRubies();
                ElteFen.TrackCustomEvent("2xzh60");
            }
        });
    }

    private void RewardRubies()
    {
        UserDataManager.Instance.AddCurrency(75);
    }

    public override void Close(float delay = 0)
    {
        // Undoes the subscription made in Init before the base close runs.
        PurchaseManager.Instance.OnPurchaseComplete -= OnPurchaseComplete;
        base.Close(delay);
    }
}
