// Stand-in for Unity IAP's classic API (UnityEngine.Purchasing): the types the purchase service calls;
// the store behind them is StandInStore, which never takes payment.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
        public string localizedPriceString { get; private set; }
    }

    /// <summary>
    /// Carries only an id, a price string and availability; the real Product also has a receipt, a
    /// transaction id and a product type.
    /// </summary>
    public class Product
    {
        internal Product(string id, string localizedPriceString)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata(localizedPriceString ?? string.Empty);
            availableToPurchase = localizedPriceString != null;
        }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; private set; }
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();
        ConfigurationBuilder() { }
        /// <summary>
        /// Takes no purchasing module, unlike Unity IAP's Instance, which takes the store modules
        /// to use.
        /// </summary>
        public static ConfigurationBuilder Instance() { return new ConfigurationBuilder(); }
        /// <summary>
        /// Takes no product type, unlike Unity IAP's AddProduct, which also takes a ProductType
        /// such as consumable or subscription.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id)
        {
            if (!productIds.Contains(id)) productIds.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers on a later frame: the configured products, priced from the stand-in catalogue.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = StandInStore.Retrieve(builder.productIds);
            Engine.Later(() =>
            {
                if (Array.Exists(products, p => p.availableToPurchase))
                    listener.OnInitialized(new StandInStore(listener, products));
                else
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            });
        }
    }
}
