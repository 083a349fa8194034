/*
 * Locks a remove-ads button once the no-ads or premium-pack purchase is owned. It checks at Start
 * and again after each completed purchase of either type. Nothing here ever unlocks it again.
 */
namespace GarnoNo
{
    using UnityEngine;
    using UnityEngine.UI;

    public class RemoveAdsButton : RGMonoBehaviour
    {
        private Button _button;
        /// <summary>
        /// Looks up the Button on the same object on first access and caches it.
        /// </summary>
        private Button button { get { return _button ?? (_button = GetComponent<Button>()); } }

        private void Start()
        {
            RefreshNoAdsButton();
            PurchaseManager.Instance.OnPurchaseComplete += OnPurchaseComplete;
        }

        private void OnDestroy()
        {
            // The null check covers teardown where the purchase manager is already gone.
            if (PurchaseManager.Instance != null)
                PurchaseManager.Instance.OnPurchaseComplete -= OnPurchaseComplete;
        }

        private void OnPurchaseComplete(PurchaseTypes type)
        {
            if (type == PurchaseTypes.NoAds || type == PurchaseTypes.PremiumPack)
            {
                RefreshNoAdsButton();
            }
        }

        private void RefreshNoAdsButton()
        {
            if (PurchaseManager.IsNoAdsPurchased || PurchaseManager.IsPremiumPackPurchased)
                button.interactable = false;
        }
    }
}
