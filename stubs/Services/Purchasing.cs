// Stand-in for Unity IAP (UnityEngine.Purchasing). The store registers the products it is given, with
// the price texts of the stand-ins' settings file ("store_prices"), and always answers unpaid: a purchase
// ends in OnPurchaseFailed. Only a test's own call to Store.Pay makes a purchase go through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
        public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString, localizedTitle, localizedDescription, isoCurrencyCode;
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
        public string receipt;
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> definitions)
        {
            products.AddRange(definitions);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            JsonElement prices = StandIns.Settings.Section("store_prices");
            var store = new Store(listener);
            // Every product is available, priced in USD, with localizedPrice left at zero, whereas
            // Unity IAP fills these from the store's own data for the player's region.
            store.products = new ProductCollection
            {
                all = builder.products.Select(d => new Product
                {
                    definition = d,
                    metadata = new ProductMetadata
                    {
                        localizedTitle = d.id,
                        localizedPriceString = prices.ValueKind == JsonValueKind.Object && prices.TryGetProperty(d.id, out JsonElement p) ? p.GetString() : "-",
                        isoCurrencyCode = "USD",
                    },
                }).ToArray(),
            };
            Store.Current = store;
            // OnInitialized runs before Initialize returns, whereas Unity IAP calls it later, once
            // the store has answered with its products.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store of this stand-in: it never takes money.</summary>
    public class Store : IStoreController, IExtensionProvider
    {
        public static Store Current;
        readonly IStoreListener listener;
        public ProductCollection products { get; set; }
        public Store(IStoreListener listener) { this.listener = listener; }

        public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);

        /// <summary>
        /// This answers null for every extension, whereas Unity IAP returns the running store's
        /// extension, such as IAppleExtensions on Apple platforms.
        /// </summary>
        public T GetExtension<T>() where T : IStoreExtension => default;

        /// <summary>For a test only: the purchase of this product goes through, with a receipt for this transaction.</summary>
        public PurchaseProcessingResult Pay(string productId, string transactionId)
        {
            Product product = products.WithID(productId);
            product.receipt = JsonSerializer.Serialize(new { Store = "StandIn", TransactionID = transactionId, ProductID = productId });
            return listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }
    }
}
