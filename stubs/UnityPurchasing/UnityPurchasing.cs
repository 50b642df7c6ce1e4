// Stand-in for Unity IAP (UnityEngine.Purchasing; the store is not here): it initialises with the
// products it is given and answers unpaid, so every purchase ends in OnPurchaseFailed. Only a
// test's own call to FakeStore.PayNextPurchase makes one purchase succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>Kinds of product.</summary>
    public enum ProductType
    {
        Consumable
    }

    /// <summary>What ProcessPurchase answers.</summary>
    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        ExistingPurchasePending,
        UserCancelled
    }

    /// <summary>No value: the stand-in never fails to initialise.</summary>
    public enum InitializationFailureReason
    {
    }

    /// <summary>The App Store, by name.</summary>
    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    /// <summary>Google Play, by name.</summary>
    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>A product's id in each store, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            this.ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return this.ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>The one purchasing module here: the fake store.</summary>
    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary>Collects the products to register with the store.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            this.products.Add(new ProductDefinition(id, storeIDs.Any() ? storeIDs.First().Value : id));
            return this;
        }
    }

    /// <summary>A product's id, in the game and in the store.</summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; }

        public string storeSpecificId { get; }
    }

    /// <summary>A store product; it holds a receipt only after a purchase a test paid for.</summary>
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }

        public bool availableToPurchase
        {
            get { return true; }
        }

        public string receipt { get; internal set; }

        public string transactionID { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(this.receipt); }
        }

        public override string ToString()
        {
            return this.definition.id;
        }
    }

    /// <summary>The store's products.</summary>
    public class ProductCollection
    {
        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return this.all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    /// <summary>A purchase to process.</summary>
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    /// <summary>What the game implements to hear from the store.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>The store as the game uses it.</summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>Hands out the store-specific extensions.</summary>
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

    /// <summary>The App Store's extension.</summary>
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>Starts the store.</summary>
    public static class UnityPurchasing
    {
        /// <summary>Hands the listener a fake store holding the builder's products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener, builder.products.Select(d => new Product(d)).ToArray());
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind the stand-in. It answers every purchase unpaid (PaymentDeclined), unless a
    /// test has called PayNextPurchase.
    /// </summary>
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static string nextReceipt;

        private readonly IStoreListener listener;

        internal FakeStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        /// <summary>
        /// For tests only: the next purchase succeeds with this receipt (JSON with Store,
        /// TransactionID and Payload). Nothing in the game or the host calls it.
        /// </summary>
        public static void PayNextPurchase(string receipt)
        {
            nextReceipt = receipt;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            var product = this.products.WithID(productId);
            var receipt = nextReceipt;
            nextReceipt = null;
            if (product != null)
            {
                // A product holds the receipt of its latest purchase only.
                product.receipt = receipt;
                product.transactionID = receipt == null ? null : (string)JObject.Parse(receipt)["TransactionID"];
            }
            if (product == null || receipt == null)
            {
                Debug.Log("FakeStore: purchase of " + productId + " not paid");
                this.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            this.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>Nothing is pending in the fake store.</summary>
        public void ConfirmPendingPurchase(Product product)
        {
        }

        public T GetExtension<T>() where T : class
        {
            return this as T;
        }

        /// <summary>Nothing was ever bought here, so there is nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }

    /// <summary>The product catalog of the editor; none is shipped here, so it is empty.</summary>
    public class ProductCatalog
    {
        public ICollection<ProductCatalogItem> allProducts { get; } = new List<ProductCatalogItem>();

        public static ProductCatalog LoadDefaultCatalog()
        {
            return new ProductCatalog();
        }
    }

    /// <summary>A product of the catalog.</summary>
    public class ProductCatalogItem
    {
    }
}
