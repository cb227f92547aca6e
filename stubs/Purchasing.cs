// Stand-in for the engine's in-app purchase library (UnityEngine.Purchasing) and the phone store
// behind it. It answers unpaid: no product has a receipt and a purchase fails. Only a test's own
// call (StoreHost.ApproveNextPurchase) makes one go through. Every answer comes on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Headless;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool hasReceipt;
    }

    public class ProductCollection
    {
        public Product[] all;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored and a fresh builder is returned each time, whereas in
        /// Unity IAP the module passed here chooses the store the products are configured for.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Products with a price in the host's table are offered; with none the store fails to initialise.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Engine.Print("store: initialise " + builder.m_products.Count + " products");
            Product[] products = builder.m_products.Where(d => StoreHost.Prices.ContainsKey(d.id)).Select(d => new Product
            {
                definition = d,
                metadata = new ProductMetadata { localizedPriceString = StoreHost.Prices[d.id] },
            }).ToArray();
            Engine.Later(() =>
            {
                if (products.Length == 0)
                {
                    Engine.Print("store: no products available");
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    Store store = new Store(listener, products);
                    listener.OnInitialized(store, store);
                }
            });
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener m_listener;

        public Store(IStoreListener listener, Product[] products)
        {
            m_listener = listener;
            this.products = new ProductCollection { all = products };
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.all.First(p => p.definition.id == productId);
            bool approved = StoreHost.m_approveNext;
            StoreHost.m_approveNext = false;
            Engine.Print("store: purchase " + productId + (approved ? " paid" : " not paid"));
            Engine.Later(() =>
            {
                if (approved)
                {
                    product.hasReceipt = true;
                    // The PurchaseProcessingResult returned by the listener is dropped, so Pending
                    // acts like Complete here, whereas in Unity IAP a Pending purchase stays open
                    // and is offered again until it is confirmed.
                    m_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>Nothing was bought before, so nothing comes back.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Engine.Print("store: restore transactions, none found");
            Engine.Later(() => callback(true));
        }
    }

    /// <summary>The host's side of the store: the price table, and the test-only approval.</summary>
    public static class StoreHost
    {
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();
        internal static bool m_approveNext;

        /// <summary>For a test's own call only: the next purchase is paid.</summary>
        public static void ApproveNextPurchase() { m_approveNext = true; }

        internal static void Reset()
        {
            Prices.Clear();
            m_approveNext = false;
        }
    }
}
