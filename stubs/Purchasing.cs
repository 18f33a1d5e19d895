// Stand-in for the billing service (UnityEngine.Purchasing), not rebuilt: a store with its own
// small catalogue that initializes at once and answers every purchase unpaid. Only a test may set
// StandardPurchasingModule.approvePurchases; then the purchase is processed. Nothing has a receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { UserCancelled }

    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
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

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedTitle, localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool hasReceipt => receipt != null;
        /// <summary>
        /// Always null here, so hasReceipt stays false even after an approved purchase; Unity IAP
        /// gives the store's receipt once a product is bought.
        /// </summary>
        public string receipt => null;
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

    public class StandardPurchasingModule
    {
        /// <summary>The store answers unpaid unless a test sets this.</summary>
        public static bool approvePurchases;

        // The stand-in store's catalogue: coin packs carry their coin count in the title.
        internal static readonly Dictionary<string, (string title, string price)> catalogue = new Dictionary<string, (string, string)> {
            { "term1", ("1000 Coins", "$0.99") },
            { "term3", ("3500 Coins", "$2.99") },
            { "term5", ("6000 Coins", "$4.99") },
            { "term8", ("10000 Coins", "$7.99") },
            { "term13", ("18000 Coins", "$12.99") },
            { "older", ("Grandpa", "$1.99") },
            { "child", ("Kid", "$1.99") },
        };

        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.definitions.Select(d => new Product {
                definition = d,
                metadata = new ProductMetadata { localizedTitle = StandardPurchasingModule.catalogue[d.id].title, localizedPriceString = StandardPurchasingModule.catalogue[d.id].price },
            }).ToArray());
            // OnInitialized is called at once, inside Initialize, while Unity IAP answers later,
            // after the store replies; an id missing from the catalogue throws
            // KeyNotFoundException here.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }

            public Store(IStoreListener listener, Product[] all)
            {
                this.listener = listener;
                products = new ProductCollection { all = all };
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("store: purchase " + product.definition.id + (StandardPurchasingModule.approvePurchases ? " approved" : " unpaid"));
                if (StandardPurchasingModule.approvePurchases) {
                    // The result ProcessPurchase returns is dropped, so Pending is handled like
                    // Complete; Unity IAP keeps a pending purchase until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                } else {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            // Nothing was bought before, so nothing is replayed.
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }
}
