// Stand-in for Unity IAP (UnityEngine.Purchasing) and UnityEngine.Social (engine and stores not available
// here). The store initialises with the products it was given, none owned; a purchase fails (billing
// answers unpaid) and a restore finds nothing. Social has no sign-in service: not signed in, sign-in and
// score reports answer false. Each call is logged to standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class StandardPurchasingModule
    {
        /// <summary>Tests only: when set, InitiatePurchase succeeds (the product gets a receipt and ProcessPurchase is called).</summary>
        public static bool testPurchasesSucceed;

        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    /// <summary>Store-specific product IDs; the stand-in store is no named store and knows products by their own IDs.</summary>
    public class IDs
    {
        public void Add(string id, params string[] stores) { }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule first) { return new ConfigurationBuilder(); }
        /// <summary>
        /// The product type and store IDs are dropped, and the definition keeps only the ID. Unity
        /// IAP's ProductDefinition also carries the product type and the store-specific ID.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    /// <summary>The price Unity's own fake store (used where no real store is) gives every product.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get { return "$0.01"; } }
        public decimal localizedPrice { get { return 0.01m; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_All = new List<Product>();
        public Product[] all { get { return m_All.ToArray(); } }
        public Product WithID(string id) { return m_All.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public static class UnityPurchasing
    {
        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;
            readonly ProductCollection m_Products = new ProductCollection();

            public Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                m_Listener = listener;
                foreach (var d in builder.m_Products) m_Products.m_All.Add(new Product(d));
            }
            public ProductCollection products { get { return m_Products; } }
            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            /// <summary>
            /// The result comes back synchronously, before InitiatePurchase returns. Unity IAP
            /// reports purchase results later.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                var product = m_Products.WithID(productId);
                if (product == null)
                {
                    Debug.Log("UnityPurchasing: purchase of " + productId + " failed: ProductUnavailable");
                    m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!StandardPurchasingModule.testPurchasesSucceed)
                {
                    Debug.Log("UnityPurchasing: purchase of " + productId + " failed: PurchasingUnavailable (unpaid)");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                }
                else
                {
                    Debug.Log("UnityPurchasing: purchase of " + productId + " succeeded (test switch)");
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\"}";
                    // The PurchaseProcessingResult returned here is ignored, so Pending leaves
                    // nothing to confirm. Unity IAP keeps such a transaction pending until
                    // ConfirmPendingPurchase is called, and this controller has no such method.
                    m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("UnityPurchasing: restore found nothing");
                callback(true);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder);
            Debug.Log("UnityPurchasing: initialised with " + string.Join(", ", store.products.all.Select(p => p.definition.id)));
            // OnInitialized runs before Initialize returns. In Unity IAP, initialisation finishes
            // later and the listener is called back asynchronously.
            listener.OnInitialized(store, store);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class SignedOut : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { Debug.Log("Social: sign-in refused (no sign-in service)"); callback(false); }
            public void ReportScore(long score, string board, Action<bool> callback) { Debug.Log("Social: score " + score + " for " + board + " not reported (not signed in)"); callback(false); }
            public void ShowLeaderboardUI() { Debug.Log("Social: ShowLeaderboardUI (not signed in, nothing shown)"); }
        }

        /// <summary>
        /// Active cannot be set here, so no other social platform can be installed. Unity's
        /// Social.Active has a setter.
        /// </summary>
        public static ISocialPlatform Active { get; } = new SignedOut();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
