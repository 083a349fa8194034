/*
 * Store front for three in-app products: it maps enum values to store ids and grants rewards.
 * Purchase shows a loading popup with a 30-second timeout and hands the id to ElteFen. ElteFen's
 * completion event is turned back into a PurchaseTypes value, rewarded, reported through
 * OnPurchaseComplete and, unless restored, tracked. Its failure event is logged. Both paths end by
 * closing the popup and stopping the timeout.
 */
using System.Collections;
using GarnoNo;
using GarnoNo.Framework;
using GarnoNo.Framework.IAP;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

/// <summary>
/// Each value is an index into purchaseIds, so the order of the enum and the array must stay in
/// step.
/// </summary>
public enum PurchaseTypes
{
  NoAds = 0,
  Hearts10 = 1,
  PremiumPack = 2,
}

public class PurchaseManager : MonoSingleton<PurchaseManager>
{
    private const string isPremiumPackPurchasedKey = "IsPremiumPackPurchased";

    private bool isPremiumPackPurchasedLoaded;

    private bool isPremiumPackPurchased;

    /// <summary>
    /// PlayerPrefs is read only on the first get; later reads use the cached field, and the setter
    /// writes both so the two stay equal.
    /// </summary>
    public static bool IsPremiumPackPurchased
    {
        get
        {
            if (!Instance.isPremiumPackPurchasedLoaded)
            {
                Instance.isPremiumPackPurchasedLoaded = true;
                Instance.isPremiumPackPurchased = PlayerPrefs.GetInt(isPremiumPackPurchasedKey) == 1;
            }

            return Instance.isPremiumPackPurchased;
        }

        set
        {
            Instance.isPremiumPackPurchased = value;
            PlayerPrefs.SetInt(isPremiumPackPurchasedKey, value ? 1 : 0);
        }
    }

    /// <summary>
    /// No-ads shares RubyPremium's flag, so buying the premium pack also reports no-ads as owned.
    /// </summary>
    public static bool IsNoAdsPurchased
    {
        get { return RubyPremium.IsPremium; }
    }

    private PopupLoading loadingPopup;

    public UnityAction<PurchaseTypes> OnPurchaseComplete;

    private void Awake()
    {
        AddPurchaseEvents();
    }

    private void OnDestroy()
    {
        RemovePurchaseEvents();
    }

    private void AddPurchaseEvents()
    {
        ElteFen.OnPurchaseComplete += IapService_OnPurchaseComplete;
        ElteFen.OnPurchaseFailure += IapService_OnPurchaseFailure;
    }

    private void RemovePurchaseEvents()
    {
        ElteFen.OnPurchaseComplete -= IapService_OnPurchaseComplete;
        ElteFen.OnPurchaseFailure -= IapService_OnPurchaseFailure;
    }

    private void IapService_OnPurchaseComplete(string id, bool isRestored)
    {
        PurchaseTypes type = GetPurchaseType(id);
        RewardPurchase(type);
        OnPurchaseComplete?.Invoke(type);
        // Restored purchases are still rewarded but are not tracked.
        if (!isRestored)
        {
            switch (type)
            {
                case PurchaseTypes.Hearts10:
                    ElteFen.TrackPurchaseEvent("HEARTS10_EVENT_TOKEN", id);
                    break;
                case PurchaseTypes.NoAds:
                    ElteFen.TrackPurchaseEvent("NOADS_EVENT_TOKEN", id);
                    break;
                case PurchaseTypes.PremiumPack:
                    ElteFen.TrackPurchaseEvent("PREMIUMPACK_EVENT_TOKEN", id);
                    break;
            }
        }
    }
    
    private void IapService_OnPurchaseFailure(string id, PurchaseFailureReason reason)
    {
        RubyLog.LogW("Purchase Failure", string.Format("Purchase of product ID: {0} failsed because: {1}", id, reason.ToString()));
    
        HideLoadingScreen();
    }

    private static readonly string[] purchaseIds = {"com.garnono.pixelshot.removeads", "com.garnono.pixelshot.hearts10", "com.garnono.pixelshot.bundlepack", };

    /// <summary>
    /// Linear search of purchaseIds, and the index found is cast straight to the enum; for example,
    /// the second id gives Hearts10. An id not in the list throws instead of returning a default.
    /// </summary>
    public static PurchaseTypes GetPurchaseType(string id)
    {
        int index = -1;
        for (int i = 0; i < purchaseIds.Length; i++)
        {
            var itemId = purchaseIds[i];

            if (itemId == id)
            {
                index = i;
                break;
            }
        }
        
        if (index == -1)
            throw new System.Exception("Unknown IAP ID: " + id);

        return (PurchaseTypes) index;
    }

    public static string GetPriceTextOfProduct(PurchaseTypes type) {
        string id = GetId(type);

        return ElteFen.GetLocalizedProductPriceString(id);
    }

    public static float GetPriceOfProduct(PurchaseTypes type) {
        return ElteFen.GetLocalizedProductPrice(GetId(type));
    }

    public static string GetCurrencySymbolOfProduct(PurchaseTypes type)
    {
        string id = GetId(type);
        string productCurrency = ElteFen.GetLocalizedCurrencyCode(id);
        // A blank or missing currency code falls back to USD before the symbol lookup.
        productCurrency = string.IsNullOrWhiteSpace(productCurrency) ? "USD" : productCurrency;

        return productCurrency.ToCurrencySymbol();
    }

    public static string GetId(PurchaseTypes type) {
        return purchaseIds[(int)type];
    }

    public static void Purchase(PurchaseTypes type)
    {
        Instance.ShowLoadingScreen();

        string id = GetId(type);

        ElteFen.Purchase(id);
    }

    private void ShowLoadingScreen()
    {
        loadingPopup = PopupManager.Instance.Show<PopupLoading>();

        // The timeout closes the popup after 30 seconds if neither a completion nor a failure
        // arrives.
        StartCoroutine(LoadingTimeoutRoutine());
    }

    IEnumerator EditorPurchaseSimulationRoutine(PurchaseTypes type) {
        yield return new WaitForSeconds(1);

        RewardPurchase(type);
    }

    private void RewardPurchase(PurchaseTypes type)
    {
        switch (type)
        {
            case PurchaseTypes.NoAds:
                RewardNoAds();
                break;
            case PurchaseTypes.Hearts10:
                RewardHearts10();
                break;
            case PurchaseTypes.PremiumPack:
                RewardPremium();
                break;
            default:
                break;
        }
    }


    IEnumerator LoadingTimeoutRoutine()
    {
        yield return new WaitForSeconds(30);

        HideLoadingScreen();
    }

    private void HideLoadingScreen()
    {
        if (loadingPopup != null)
        {
            loadingPopup.Close(0);
            loadingPopup = null;
        }

        // This cancels the pending timeout, along with any other coroutine running on this
        // component.
        StopAllCoroutines();
    }

    private void RewardPremium()
    {
        // The saved flag keeps the 1000 currency and 20 hearts from being granted again when the
        // pack is restored or reported twice.
        if (!IsPremiumPackPurchased)
        {
            RubyPremium.EnablePremium();

            // Saving 
            IsPremiumPackPurchased = true;

            // Rewarding
            UserDataManager.Instance.AddCurrency(1000);
            UserDataManager.Instance.HeartCount += 20;

            OnPurchaseComplete?.Invoke(PurchaseTypes.PremiumPack);
        }

        HideLoadingScreen();
    }

    private void RewardNoAds()
    {
        // Once premium is on, repeated or restored no-ads purchases grant nothing more and only
        // close the popup.
        if (!IsNoAdsPurchased)
        {
            RubyPremium.EnablePremium();
            OnPurchaseComplete?.Invoke(PurchaseTypes.NoAds);
        }

        HideLoadingScreen();
    }

    private void RewardHearts10()
    {
        // Hearts are granted on every completion, with no guard.
        UserDataManager.Instance.HeartCount += 10;
        OnPurchaseComplete?.Invoke(PurchaseTypes.Hearts10);
        HideLoadingScreen();
    }
}
