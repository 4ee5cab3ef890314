using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

namespace ClickerFishing.Systems
{
    /// <summary>
    /// Unity IAP store listener for the products of the ShopConfig. The result of BuyProductID
    /// arrives through the static PurchaseFinished event, with null args on a failure.
    /// </summary>
    public class InAppPurchase : IStoreListener
    {
        public delegate void PurchaseFinishedHandler(bool success, PurchaseEventArgs args);
        public static event PurchaseFinishedHandler PurchaseFinished;

        private IStoreController _storeController;
        private bool _initializing;

        public bool Initialized => _storeController != null;
        public bool PurchaseInProgress { get; private set; }

        /// <summary>
        /// Registers every product of the ShopConfig as consumable and waits until the store has
        /// loaded them with their prices.
        /// </summary>
        public IEnumerator Reinitialize()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var product in Shop.Shop.shopConfig.currencyProducts)
            {
                builder.AddProduct(product.productId, ProductType.Consumable);
            }
            foreach (var product in Shop.Shop.shopConfig.bundleProducts)
            {
                builder.AddProduct(product.productId, ProductType.Consumable);
            }

            _initializing = true;
            UnityPurchasing.Initialize(this, builder);
            yield return new WaitWhile(() => _initializing);
        }

        public void BuyProductID(string productId)
        {
            PurchaseInProgress = true;
            _storeController.InitiatePurchase(productId);
        }

        /// <summary>
        /// Empty until the store has initialized.
        /// </summary>
        public string GetProductPriceString(string productId)
        {
            return Initialized ? _storeController.products.WithID(productId).metadata.localizedPriceString : string.Empty;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _initializing = false;
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            PurchaseInProgress = false;
            PurchaseFinished?.Invoke(true, args);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            PurchaseInProgress = false;
            Debug.Log("InAppPurchase: " + product.definition.id + " failed: " + reason);
            PurchaseFinished?.Invoke(false, null);
        }
    }
}
