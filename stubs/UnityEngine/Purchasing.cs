// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that loads the products it is given, priced "$0.99",
// "$1.99", ... in the order they were added, and refuses every purchase; only a test's own call
// (StandInStore.ApproveNextPurchase) lets one through.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists here, while Unity IAP also defines NonConsumable and Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }

        public ProductMetadata(decimal localizedPrice, string localizedPriceString, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.localizedPriceString = localizedPriceString;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }

        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> _products;

        public ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product WithID(string id)
        {
            return _products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules passed in are ignored, unlike Unity IAP, where the module decides which
            // store the configuration targets.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products);
            // OnInitialized runs synchronously, before Initialize returns, unlike Unity IAP, which
            // initializes asynchronously and calls the listener later.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind UnityPurchasing: answers each purchase at once, refused unless a test has
    /// set ApproveNextPurchase.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        /// <summary>Set by tests only: the next purchase is paid.</summary>
        public static bool ApproveNextPurchase;

        // A new game starts with the switch off, as the other stand-ins clear their state.
        static StandInStore() => Engine.Resetting += () => ApproveNextPurchase = false;

        readonly IStoreListener _listener;
        public ProductCollection products { get; }

        public StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            var list = new List<Product>();
            foreach (var definition in definitions)
            {
                decimal price = list.Count + 0.99m;
                list.Add(new Product(definition, new ProductMetadata(price, "$" + price.ToString(CultureInfo.InvariantCulture), "USD")));
            }
            products = new ProductCollection(list);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (ApproveNextPurchase)
            {
                ApproveNextPurchase = false;
                // The PurchaseProcessingResult that the listener returns is discarded here, while
                // Unity IAP uses it to decide whether the transaction is finished.
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
