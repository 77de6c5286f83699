// Stand-in for Unity IAP (UnityEngine.Purchasing): the phone's store. It initializes at once with
// the products the game asks for, records each purchase asked of it, and answers it unpaid
// (OnPurchaseFailed, PaymentDeclined) unless a test has called FakeStore.PayNextPurchase for that
// product; a paid purchase gets a Google Play style receipt (or the one the test gave), and the receipt the game
// sends to its server (the Payload's "json") is added to FakeStore.PaidReceipts. A purchase the game leaves
// pending is listed in FakeStore.Pending, unconfirmed, as the store keeps it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    // The store stand-in has no price list: prices are 0 in US dollars.
    public class ProductMetadata
    {
        internal ProductMetadata(string title) { localizedTitle = title; }
        public decimal localizedPrice { get; } = 0m;
        public string localizedPriceString { get; } = "";
        public string localizedTitle { get; }
        public string localizedDescription { get; } = "";
        public string isoCurrencyCode { get; } = "USD";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(definition.id); }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; private set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>(); }

    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
            listener.OnInitialized(store, store);
        }
    }

    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Product ids asked for through InitiatePurchase, in order.
        public static readonly List<string> Requests = new List<string>();
        // Receipts (the Payload's "json") of the purchases that were paid.
        public static readonly List<string> PaidReceipts = new List<string>();
        // Product ids of the purchases that ProcessPurchase left pending.
        public static readonly List<string> Pending = new List<string>();
        static readonly List<string> toPay = new List<string>();
        static readonly Dictionary<string, string> receiptsGiven = new Dictionary<string, string>();
        static int orders;

        readonly IStoreListener listener;

        internal FakeStore(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }

        // Test use only: the next purchase of productId is paid, with the receipt given if any.
        public static void PayNextPurchase(string productId, string receipt = null) { toPay.Add(productId); if (receipt != null) receiptsGiven[productId] = receipt; }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            string id = product.definition.id;
            Requests.Add(id);
            if (!toPay.Remove(id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
            string order = "GPA.FAKE-" + (++orders).ToString("D4");
            string json = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "orderId", order }, { "productId", id }, { "purchaseToken", "token-" + order } });
            string payload = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "json", json }, { "signature", "" } });
            product.receipt = receiptsGiven.Remove(id, out string given) ? given : MiniJSON.Json.Serialize(new Dictionary<string, object> { { "Store", "GooglePlay" }, { "TransactionID", order }, { "Payload", payload } });
            PaidReceipts.Add(json);
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) Pending.Add(id);
        }

        public T GetExtension<T>() { return this is T t ? t : default(T); }

        // Nothing was bought earlier on this phone: nothing to restore.
        public void RestoreTransactions(Action<bool> callback) { callback(true); }
    }
}
