// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service with no real store.
// UnityPurchasing.Initialize answers OnInitialized on the next engine frame with the registered products,
// each priced from the store's catalogue that the host fills with SetPrice, as the device's store would
// (a product missing from the catalogue is not available to purchase and shows price 0).
// InitiatePurchase answers on the next engine frame: OnPurchaseFailed(PaymentDeclined) unless a test set
// UnityPurchasing.payWith = true, in which case ProcessPurchase gets the product with a new receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => instance;
    }

    /// <summary>Store-specific ids of a product: store name → id in that store.</summary>
    public class IDs
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
                ids[store] = id;
        }

        internal string For(string store) => store != null && ids.TryGetValue(store, out var id) ? id : null;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<(string id, IDs ids)> products = new List<(string, IDs)>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add((id, storeIDs));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }

        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }

        internal ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        /// <summary>The receipt of the purchase being processed; null until the product is bought.</summary>
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all) => this.all = all;

        /// <summary>The product with this id (or store-specific id), or null.</summary>
        public Product WithID(string id) =>
            all.FirstOrDefault(p => p.definition.id == id) ?? all.FirstOrDefault(p => p.definition.storeSpecificId == id);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;
    }

    public static class UnityPurchasing
    {
        static readonly Dictionary<string, (decimal price, string currency)> catalogue = new Dictionary<string, (decimal, string)>();

        /// <summary>Host/test API: whether the store takes the player's money. False: every purchase is declined as unpaid.</summary>
        public static bool payWith;

        /// <summary>
        /// Host API: the store's catalogue entry for a product, by its store-specific id or its generic id,
        /// as the device's store would list it. Read when purchasing initializes.
        /// </summary>
        public static void SetPrice(string productId, decimal price, string isoCurrency) => catalogue[productId] = (price, isoCurrency);

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = StoreName();
            var products = builder.products.Select(p =>
            {
                var storeId = p.ids?.For(store) ?? p.id;
                var listed = catalogue.TryGetValue(storeId, out var entry) || catalogue.TryGetValue(p.id, out entry);
                return new Product(new ProductDefinition(p.id, storeId),
                    listed ? new ProductMetadata(entry.price, entry.currency) : new ProductMetadata(0m, ""), listed);
            }).ToArray();
            var controller = new StoreController(listener, new ProductCollection(products));
            Debug.Log("UnityPurchasing: Initialize " + products.Length + " products, " + products.Count(p => p.availableToPurchase) + " in the store's catalogue");
            NextFrame(() => listener.OnInitialized(controller, new ExtensionProvider()));
        }

        /// <summary>The store the player's device has: Google Play on Android, the App Store on Apple players, none elsewhere.</summary>
        static string StoreName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "GooglePlay";
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.OSXPlayer: return "AppleAppStore";
                default: return null;
            }
        }

        /// <summary>The SDK answers asynchronously: here on the next engine frame.</summary>
        internal static void NextFrame(Action action)
        {
            Action once = null;
            once = () =>
            {
                Engine.update -= once;
                action();
            };
            Engine.update += once;
        }

        class StoreController : IStoreController
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("UnityPurchasing: InitiatePurchase " + product.definition.storeSpecificId + (payWith ? " (store pays)" : " (unpaid)"));
                if (!product.availableToPurchase)
                    NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                else if (!payWith)
                    NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                else
                    NextFrame(() =>
                    {
                        product.receipt = Receipt(product);
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    });
            }

            /// <summary>Unity IAP's unified receipt: store, transaction id and the store's payload (none here).</summary>
            static string Receipt(Product product) =>
                "{\"Store\":\"" + (StoreName() ?? "fake") + "\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") +
                "\",\"Payload\":\"\"}";
        }

        class ExtensionProvider : IExtensionProvider
        {
            readonly IStoreExtension[] extensions = { new AppleExtensions() };

            public T GetExtension<T>() where T : IStoreExtension => extensions.OfType<T>().FirstOrDefault();
        }

        /// <summary>Restore asks the store for past non-consumable purchases; it has none to give back.</summary>
        class AppleExtensions : IAppleExtensions
        {
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("UnityPurchasing: RestoreTransactions");
                NextFrame(() => callback(true));
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    /// <summary>Receipt validation needs the store's keys, which the stand-in does not hold: every receipt is refused.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            Debug.Log("CrossPlatformValidator: receipt refused");
            throw new IAPSecurityException("Receipt refused: no store keys to validate it with");
        }
    }
}
