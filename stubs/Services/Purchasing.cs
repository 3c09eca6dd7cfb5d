// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: not rebuilt, a plain stand-in. The store
// initialises with the products the builder adds, priced from its catalogue; every purchase answers unpaid
// (OnPurchaseFailed, PaymentDeclined). Only a test's own call (StandInStore.Pays) makes it pay, through ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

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

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IMicrosoftConfiguration
    {
        bool useMockBillingSystem { get; set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder : IMicrosoftConfiguration
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule first)
        {
            // The module is ignored, and the mock-billing flag that Configure exposes changes
            // nothing here.
            return new ConfigurationBuilder();
        }

        public bool useMockBillingSystem { get; set; }

        public T Configure<T>()
        {
            return (T)(object)this;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal Product[] all;

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Initialize calls the listener before returning, unlike Unity IAP, which initialises
            // asynchronously.
            var controller = new StandInStore(listener, builder.products);
            if (controller.products.all.Length == 0)
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else
                listener.OnInitialized(controller, controller);
        }
    }

    /// <summary>The stand-in store: its catalogue's prices, and purchases that are declined unless a test says pay.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        /// <summary>Prices by the product's name (the last part of its id).</summary>
        public static Dictionary<string, decimal> Catalogue = new Dictionary<string, decimal>
        {
            { "bonuses50", 1.99m }, { "bonuses500", 9.99m }, { "coins1000", 0.99m }, { "coins3000", 1.99m },
            { "coins7000", 3.99m }, { "coins15000", 7.99m }, { "coins50000", 19.99m }
        };

        /// <summary>Set by a test only: purchases are paid.</summary>
        public static bool Pays;

        IStoreListener _listener;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            // Products whose id's last dot-separated part is not in the Catalogue are dropped, so
            // WithID gives null for them. Price strings are "$" plus the invariant price, e.g.
            // "$1.99", not a store-localised string.
            products = new ProductCollection
            {
                all = definitions.Where(d => Catalogue.ContainsKey(d.id.Split('.').Last())).Select(d => new Product
                {
                    definition = d,
                    availableToPurchase = true,
                    metadata = new ProductMetadata
                    {
                        localizedPrice = Catalogue[d.id.Split('.').Last()],
                        localizedPriceString = "$" + Catalogue[d.id.Split('.').Last()].ToString(System.Globalization.CultureInfo.InvariantCulture)
                    }
                }).ToArray()
            };
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            Console.WriteLine("store: purchase of " + product.definition.id + (Pays ? " paid" : " declined"));
            // Answers before returning and ignores a Pending result from ProcessPurchase. Unity
            // IAP answers asynchronously and keeps a pending purchase until
            // ConfirmPendingPurchase.
            if (Pays)
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            else
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
