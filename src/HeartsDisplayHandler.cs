/*
 * Keeps a text label showing the player's heart count as "x" plus the number, e.g. "x5". Start
 * subscribes to purchase-complete and reward-apply events, then refreshes once. OnDestroy removes
 * both subscriptions.
 */
using GarnoNo;
using TMPro;
using UnityEngine;

public class HeartsDisplayHandler : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI heartsCount;

    private void Start()
    {
        PurchaseManager.Instance.OnPurchaseComplete += OnPurchaseComplete;

        RewardManager.Instance.OnApplyReward += UpdateHeartsCount;

        UpdateHeartsCount();
    }

    public void UpdateHeartsCount()
    {
        heartsCount.text = $"x{UserDataManager.Instance.HeartCount}";
    }

    private void OnPurchaseComplete(PurchaseTypes type)
    {
        // Only these two purchase types refresh the label; any other type leaves it unchanged.
        if (type == PurchaseTypes.Hearts10 || type == PurchaseTypes.PremiumPack)
        {
            UpdateHeartsCount();
        }
    }

    private void OnDestroy()
    {
        if (PurchaseManager.Instance != null)
        {
            PurchaseManager.Instance.OnPurchaseComplete -= OnPurchaseComplete;

            RewardManager.Instance.OnApplyReward -= UpdateHeartsCount;
        }
    }
}
