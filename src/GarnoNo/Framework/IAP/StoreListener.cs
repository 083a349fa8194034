/*
 * Connects Unity IAP to RubyIAPService. Init registers each ProductDescriptor's id and type and
 * starts UnityPurchasing with this object as the listener. The store's initialization, purchase
 * and failure callbacks are passed on to the RubyIAPService found through RubyServices. Purchases
 * requested before initialization are queued and replayed once the controller arrives. The price
 * and currency getters return null, 0 or empty when the store is not ready or the product is
 * unknown, and RubyIAPService turns those into its USD fallbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace GarnoNo.Framework.IAP
{
    internal class StoreListener : IStoreListener
    {
        private const string TAG = "StoreListener";

        private IStoreController storeController;
        private IExtensionProvider storeExtensionProvider;

        /// <summary>
        /// Only OnInitialized sets this. While it is false, BuyProduct queues requests and
        /// RestorePurchases does nothing.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Holds product ids requested before initialization, in request order and including
        /// duplicates. The list is emptied after they are replayed.
        /// </summary>
        private readonly List<string> pendingPurchases;
        /// <summary>
        /// True from the start of an iOS restore until its callback runs. ProcessPurchase reports
        /// any purchase handled in that window as restored.
        /// </summary>
        private bool isRestoringPurchases;

        public StoreListener()
        {
            pendingPurchases = new List<string>();
        }

        internal void Init(ProductDescriptor[] products)
        {
            ConfigurationBuilder builder =
                ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (ProductDescriptor p in products)
            {
                builder.AddProduct(p.ProductId, p.Type);
            }

            // Initialization runs asynchronously. The result arrives later through OnInitialized
            // or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

#region IStoreListener methods

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            RubyLog.Log(TAG, "Purchase manager initialized succesfully.");

            storeController = controller;
            storeExtensionProvider = extensions;

            // Set before the queue is replayed, so each replayed BuyProduct goes to the store
            // instead of being added to pendingPurchases while that list is being enumerated.
            isInitialized = true;

            // Process the pending purchases, in the order they've been requested
            if (pendingPurchases.Count > 0)
            {
                RubyLog.Log(TAG,
                    "Processing " + pendingPurchases.Count + " pending purchase requests ...");

                foreach (string pendingPurchase in pendingPurchases)
                    BuyProduct(pendingPurchase);
            }

            // The queue is cleared after replay so no id is bought twice; this line also runs when
            // the queue was empty.
            pendingPurchases.Clear();

            // Listeners hear about success only after the queued purchases have been started.
            RubyServices.GetService<RubyIAPService>().InitializeSuccess();
        }

        public void OnInitializeFailed(InitializationFailureReason reason)
        {
            RubyLog.Log(TAG, "Purchase manager failed to initialize : " + reason);
            RubyServices.GetService<RubyIAPService>().OnInitializeFailed(reason);
        }

        internal void BuyProduct(string productId)
        {
            if (!isInitialized)
            {
                RubyLog.Log(TAG, "Purchase manager is not yet initialized, enqueuing purchase ...");
                // If initialization fails, queued ids stay here, because only OnInitialized
                // replays them.
                pendingPurchases.Add(productId);

                return;
            }

            RubyLog.Log(TAG, "Purchasing product with ID " + productId + ". Searching for product ...");

            Product product = storeController.products.WithID(productId);

            // An id that was not registered in Init throws here instead of going through the
            // failure callback.
            if (product == null)
                throw new System.Exception("No product with ID " + productId);

            if (!product.availableToPurchase)
            {
                RubyLog.Log(TAG, "The product is not available!");
                // An unavailable product goes through the same path as a store failure, so callers
                // get OnPurchaseFailure with ProductUnavailable.
                OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);

                return;
            }

            RubyLog.Log(TAG, "Product found, purchasing ...");

            // Instruct the store to buy the product
            storeController.InitiatePurchase(product);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchase)
        {
            bool validPurchase = true;

            // The validator is built from the Google Play and Apple tangle data and the app's
            // identifier.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            // Prepare the validator with the secrets we prepared in the Editor
            // obfuscation window.
            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                validator.Validate(purchase.purchasedProduct.receipt);
            }
            catch (IAPSecurityException e)
            {
                RubyLog.Log(TAG, "Invalid receipt, not unlocking content, msg: '" + e.Message + "'");
                // Only IAPSecurityException marks the receipt as invalid. Any other exception from
                // Validate leaves this method.
                validPurchase = false;
            }

            if (validPurchase)
            {
                RubyLog.Log(TAG, "Purchase complete for product with ID " + purchase.purchasedProduct.definition.id);
                RubyServices.GetService<RubyIAPService>().ProcessPurchase(purchase.purchasedProduct, isRestoringPurchases);
            }
            else
            {
                RubyLog.Log(TAG, "Invalid purchase signature, aborting.");
                RubyServices.GetService<RubyIAPService>().OnPurchaseFailed(purchase.purchasedProduct.definition.id,
                    PurchaseFailureReason.SignatureInvalid);
            }

            // Complete is returned for valid and invalid receipts alike, so the store treats this
            // transaction as finished either way.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            RubyLog.Log(TAG, "Purchasing product with ID " + product.definition.id + " failed : " + reason);
            RubyServices.GetService<RubyIAPService>().OnPurchaseFailed(product.definition.id, reason);
        }

        internal void RestorePurchases()
        {
            // Restore runs only on iPhone builds; every other platform logs a message and returns.
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                RubyLog.Log(TAG, "Restore purchases is not supported on this platform.");
                return;
            }

            if (!isInitialized || storeExtensionProvider == null)
            {
                RubyLog.Log(TAG, "Store has not been initialized yet. Skipping restore purchases.");
                return;
            }

            IAppleExtensions appleExtensions = storeExtensionProvider.GetExtension<IAppleExtensions>();

            // Set before RestoreTransactions so purchases the store replays during the restore are
            // flagged. The callback clears it whether the restore succeeded or failed.
            isRestoringPurchases = true;
            appleExtensions.RestoreTransactions((bool result) =>
            {
                if (!result)
                {
                    RubyLog.Log(TAG, "Restoration process failed.");
                }
                else
                {
                    RubyLog.Log(TAG, "Restoration process succeeded. It may succeed multiple times, don't worry.");
                }

                isRestoringPurchases = false;
            });
        }

#endregion

        public string GetLocalizedProductPriceString(string productId)
        {
            if (storeController == null)
            {
                RubyLog.LogW(TAG,
                    "Store Controller has not been initialized. Don't call this method before the IPurchaseDelegate.OnInitializeSuccess callback.");
                // A null result makes RubyIAPService fall back to a dollar string built from
                // PriceInUSD.
                return null;
            }

            Product product = storeController.products.WithID(productId);

            return product != null ? product.metadata.localizedPriceString : null;
        }

        public float GetLocalizedProductPrice(string productId)
        {
            if (storeController == null)
            {
                RubyLog.LogW(TAG,
                    "Store Controller has not been initialized. Don't call this method before the IPurchaseDelegate.OnInitializeSuccess callback.");
                // 0 is below RubyIAPService's 0.01 threshold, so the caller falls back to
                // PriceInUSD.
                return 0;
            }

            Product product = storeController.products.WithID(productId);

            return product != null ? (float) product.metadata.localizedPrice : 0;
        }

        public string GetLocalizedCurrencyCode(string productId)
        {
            if (storeController == null)
            {
                RubyLog.LogW(TAG,
                    "Store Controller has not been initialized. Don't call this method before the IPurchaseDelegate.OnInitializeSuccess callback.");
                // An empty result makes RubyIAPService return "USD".
                return string.Empty;
            }

            Product product = storeController.products.WithID(productId);

            return product != null ? product.metadata.isoCurrencyCode : string.Empty;
        }

        public Product GetProductWithId(string productId)
        {
            // Unlike the getters above, this method has no null check on storeController, so
            // OnInitialized must have run before it is called.
            return storeController.products.WithID(productId);
        }
    }
}
