using System;
using UnityEngine.Purchasing;

namespace GarnoNo.Framework.IAP
{
    /// <summary>
    /// Facade over StoreListener that re-raises store results as events. StoreListener reaches this
    /// class through RubyServices, so the registered instance must be the one Init was called on.
    /// </summary>
    public class RubyIAPService
    {
        private const string TAG = "RubyIAP";

        /// <summary>
        ///     This event is fired when a call to <link IAPService.Init> completed with success.
        /// </summary>
        public Action OnInitializeSuccess;

        /// <summary>
        ///     This event is fired when a call to <link IAPService.Init> completed with failure.
        /// </summary>
        public Action<InitializationFailureReason> OnInitializeFailure;

        /// <summary>
        ///     This event is fired when a purchase has been completed by the store.
        /// </summary>
        public Action<string /* productId */, bool /* is restored */> OnPurchaseComplete;

        /// <summary>
        ///     This event is fired when a purchase failed.
        /// </summary>
        public Action<string /* productId */, PurchaseFailureReason> OnPurchaseFailure;

        private ProductDescriptor[] _products;
        private StoreListener storeListener;

        public void Init(ProductDescriptor[] products)
        {
            // With a null or empty list the store is never initialized and storeListener stays
            // null. The other methods here assume Init ran with at least one product.
            if (products == null) return;
            if (products.Length == 0) return;

            _products = products;

            storeListener = new StoreListener();
            storeListener.Init(products);
        }

        /// <summary>
        ///     Initiate a purchase for a product.
        ///     <link IAPPurchase.OnPurchaseComplete> is sent upon return.
        /// </summary>
        public void BuyProduct(string productId)
        {
            storeListener.BuyProduct(productId);
        }

        /// <summary>
        ///     Restore purchases with Apple or Google store
        /// </summary>
        public void RestorePurchases()
        {
            storeListener.RestorePurchases();
        }

#region Store listener callbacks

        internal void OnInitializeFailed(InitializationFailureReason reason)
        {
            if (OnInitializeFailure != null) OnInitializeFailure(reason);
        }

        internal void InitializeSuccess()
        {
            if (OnInitializeSuccess != null) OnInitializeSuccess();
        }

        internal void ProcessPurchase(Product product, bool isPurchaseRestored)
        {
            DebugLog(string.Format("ProcessPurchase {0}", product.definition.id));

            // isPurchaseRestored is true for purchases delivered while an iOS restore is running.
            if (OnPurchaseComplete != null) OnPurchaseComplete(product.definition.id, isPurchaseRestored);
        }

        internal void OnPurchaseFailed(string productId, PurchaseFailureReason reason)
        {
            DebugLog(string.Format("OnPurchaseFailed {0}", productId));
            if (OnPurchaseFailure != null) OnPurchaseFailure(productId, reason);
        }

#endregion

        /// <summary>
        /// Linear search over the configured products. Throws for an id that is not in the list.
        /// </summary>
        public float GetProductPriceInUSD(string productId)
        {
            for (int i = 0; i < _products.Length; i++)
            {
                if (_products[i].ProductId.Equals(productId))
                    return _products[i].PriceInUSD;
            }

            throw new Exception("Unknown product : " + productId);
        }

        public string GetLocalizedProductPriceString(string productId)
        {
            string localizedPriceString = storeListener.GetLocalizedProductPriceString(productId);
            // Falls back to the configured USD price, e.g. 2.99 becomes "$2.99", when the store
            // gives no string.
            return string.IsNullOrEmpty(localizedPriceString) ? string.Format("${0}", GetProductPriceInUSD(productId)) : localizedPriceString;
        }

        public float GetLocalizedProductPrice(string productId)
        {
            float localizedPrice = storeListener.GetLocalizedProductPrice(productId);
            // The store side returns 0 when it is not ready or the product is unknown. Anything
            // under one cent is treated as missing and replaced by the USD price.
            return localizedPrice < 0.01f ? GetProductPriceInUSD(productId) : localizedPrice;
        }

        public string GetLocalizedCurrencyCode(string productId)
        {
            string localizedCode = storeListener.GetLocalizedCurrencyCode(productId);
            // An empty code means there is no store data. "USD" matches the USD price fallbacks
            // above.
            return String.IsNullOrEmpty(localizedCode) ? "USD" : localizedCode;
        }

        public Product GetProductWithId(string productId)
        {
            return storeListener.GetProductWithId(productId);
        }

        protected void DebugLog(string message)
        {
            RubyLog.Log(TAG, message);
        }
    }
}
