// Stand-in for Unity IAP (UnityEngine.Purchasing, outside library): no store; lists the products the builder names with the placeholder price "$?.??", fails every purchase as PurchasingUnavailable (unpaid) and restores nothing. Only a test's StandardPurchasingModule.TestApprove(id) lets one purchase succeed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly Product[] a_products;
        internal ProductCollection(Product[] products) { a_products = products; }
        public Product[] all { get { return a_products; } }
        public Product WithID(string id) { return Array.Find(a_products, p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return Array.Find(a_products, p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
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
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IGooglePlayStoreExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IPurchasingModule { }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> d_ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) d_ids[s] = id; }
        public void Add(string id, params object[] stores) { foreach (object s in stores) d_ids[s.ToString()] = id; }
        internal string SpecificIDForStore(string store, string fallback)
        {
            string id;
            return d_ids.TryGetValue(store, out id) ? id : fallback;
        }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return d_ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule s_instance;
        internal static readonly HashSet<string> s_approved = new HashSet<string>();

        public static StandardPurchasingModule Instance() { if (s_instance == null) s_instance = new StandardPurchasingModule(); return s_instance; }

        // Test hook, for tests only (never called from the game or the host): the next purchase of this product succeeds.
        public static void TestApprove(string productId) { s_approved.Add(productId); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> l_products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// Ignores the modules passed in. AddProduct picks the store ID from Application.platform
        /// alone, while in the real library the module decides which store is used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string store = Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name : GooglePlay.Name;
            string specific = storeIDs == null ? id : storeIDs.SpecificIDForStore(store, id);
            l_products.RemoveAll(p => p.id == id);
            l_products.Add(new ProductDefinition(id, specific, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            LocalStore store = new LocalStore(listener, builder.l_products);
            // Always reports success one frame later, even with no products, where the real
            // library reports NoProductsAvailable to OnInitializeFailed.
            StorePump.Next(() => listener.OnInitialized(store, store));
        }
    }

    // The local store behind IStoreController and its extensions.
    internal class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        readonly IStoreListener m_listener;
        readonly ProductCollection m_products;

        internal LocalStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_listener = listener;
            m_products = new ProductCollection(definitions.ConvertAll(d => new Product(d, new ProductMetadata("$?.??", d.id, "", "USD", 0m))).ToArray());
        }

        public ProductCollection products { get { return m_products; } }

        public void InitiatePurchase(Product product, string payload)
        {
            StorePump.Next(() => {
                if (product == null) return;
                if (product.definition.id != null && StandardPurchasingModule.s_approved.Remove(product.definition.id)) {
                    product.transactionID = Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
                    // Ignores the result, so a purchase answered with Pending is not held open as
                    // it is in the real library.
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                } else {
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                }
            });
        }

        public void InitiatePurchase(string productId, string payload)
        {
            Product p = m_products.WithID(productId);
            if (p == null) { StorePump.Next(() => m_listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable)); return; }
            InitiatePurchase(p, payload);
        }

        public void InitiatePurchase(Product product) { InitiatePurchase(product, ""); }
        public void InitiatePurchase(string productId) { InitiatePurchase(productId, ""); }
        /// <summary>
        /// Does nothing in this stub, unlike the real library, where it finishes a purchase that
        /// ProcessPurchase left Pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            StorePump.Next(() => { if (callback != null) callback(true); });
        }
    }

    // The hidden driver: runs queued store answers on the main thread one frame after they were queued.
    public class StorePump : MonoBehaviour
    {
        static StorePump s_instance;
        static List<Action> l_queue = new List<Action>();

        internal static void Next(Action a)
        {
            if (s_instance == null) {
                if ((object)s_instance != null) l_queue.Clear();
                GameObject go = new GameObject("IAPUtil");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<StorePump>();
            }
            l_queue.Add(a);
        }

        void Update()
        {
            if (l_queue.Count == 0) return;
            List<Action> now = l_queue;
            l_queue = new List<Action>();
            foreach (Action a in now) {
                try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }
}
