/*
 * Connects to Unity IAP and handles buying bonus and coin packs. Start calls InitializePurchasing
 * when the static controller is unset; it registers two bonus products and, except for
 * AmazonUnderground, five coin products, first rewriting the static names to store-specific ids
 * for AmazonAppStore. The IAP callbacks store the controller and extensions in statics, raise
 * OnPurchaseManagerInitialized, and turn failures into messages in both the regular and coins text
 * fields. BuyProduct checks country and initialization before buying, and ProcessPurchase routes
 * the purchased id to a bonus or coin handler that raises OnPurchaseCompleted and logs an
 * analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Config;
using Assets.Helpers;
using Assets.Model;
using Assets.Scripts;
using Assets.ServerConfig;
using Assets.Services;
using Assets.Services.Android;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.IAP
{
    public class PurchaseManager : MonoBehaviour, IStoreListener
    {

        /// <summary>
        /// Static so a connection made by one instance is reused by later instances after scene
        /// reloads; Start and IsInitialized both test it.
        /// </summary>
        private static IStoreController _storeController;
        private static IExtensionProvider _storeExtensionProvider;

        /// <summary>
        /// ErrorLog and ErrorLogCoins are always written together through SetErrorLog, and the two
        /// purchase logs through SetPurchaseLog.
        /// </summary>
        public Text ErrorLog;
        public Text PurchaseLog;
        public Text ErrorLogCoins;
        public Text PurchaseLogCoins;

        /// <summary>
        /// Used only for the Microsoft store configuration; false selects the real billing system.
        /// </summary>
        private bool _useMockBillingSystem = false;

        /// <summary>
        /// These are not readonly: InitializePurchasing overwrites them for AmazonAppStore, and
        /// ProcessPurchase and BuyCoinsPopup compare against whatever value they hold at that
        /// moment.
        /// </summary>
        public static string ProductNameBonuses50 = "bonuses50";
        public static string ProductNameBonuses500 = "bonuses500";

        public static string ProductNameCoins1000 = "coins1000";
        public static string ProductNameCoins3000 = "coins3000";
        public static string ProductNameCoins7000 = "coins7000";
        public static string ProductNameCoins15000 = "coins15000";
        public static string ProductNameCoins50000 = "coins50000";

        /// <summary>
        /// Raised from OnInitialized after both store references are stored.
        /// </summary>
        public event EventHandler OnPurchaseManagerInitialized;
        /// <summary>
        /// Carries Type "Bonuses" with BonusCount and WaitTime, or Type "Coins" with Coins.
        /// </summary>
        public event EventHandler<IapPurchaseEventArgs> OnPurchaseCompleted;

        void Start()
        {
            Debug.Log("PurchaseManager: Start");
            // If we haven't set up the Unity Purchasing reference
            if (_storeController == null)
            {
                // The wait message stays while the asynchronous init runs; OnInitialized clears it
                // and OnInitializeFailed replaces it.
                SetErrorLog("Connecting to the store, please wait...");
                SetPurchaseLog(string.Empty);

                // Begin to configure our connection to Purchasing
                InitializePurchasing();
            }
            else
            {
                // An earlier instance already connected, so no wait message is shown.
                SetErrorLog(string.Empty);
            }
        }

        public void SetErrorLog(string msg)
        {
            // All four Text references must be assigned; a missing one throws
            // NullReferenceException here.
            ErrorLog.text = msg;
            ErrorLogCoins.text = msg;
        }

        public void SetPurchaseLog(string msg)
        {
            PurchaseLog.text = msg;
            PurchaseLogCoins.text = msg;
        }

        public void InitializePurchasing()
        {
            Debug.Log("PurchaseManager: InitializePurchasing");
            // If we have already connected to Purchasing ...
            if (IsInitialized())
            {
                // ... we are done here.
                return;
            }

            // Exceptions while building the configuration are only logged, so the connecting
            // message stays on screen.
            try
            {
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                var microsoft = builder.Configure<IMicrosoftConfiguration>();
                microsoft.useMockBillingSystem = _useMockBillingSystem;
                // let’s add each product that we plan to sell. the first param is used to map the store specific product id. second one is the type.

                bool isCoins = true;

                // Names are rewritten before AddProduct so the builder, BuyProduct and
                // ProcessPurchase all use the same ids.
                if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonAppStore)
                {
                    // Set Amazon product codes:
                    ProductNameBonuses50 = "com.velrezo.slotslucky7.bonuses50";
                    ProductNameBonuses500 = "com.velrezo.slotslucky7.bonuses500";

                    ProductNameCoins1000 = "com.velrezo.slotslucky7.coins1000";
                    ProductNameCoins3000 = "com.velrezo.slotslucky7.coins3000";
                    ProductNameCoins7000 = "com.velrezo.slotslucky7.coins7000";
                    ProductNameCoins15000 = "com.velrezo.slotslucky7.coins15000";
                    ProductNameCoins50000 = "com.velrezo.slotslucky7.coins50000";
                }
                else if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonUnderground)
                {
                    // Only the two bonus products are registered for AmazonUnderground, so WithID
                    // finds no product for coin ids and BuyProduct reports it cannot start the
                    // purchase.
                    isCoins = false;
                }

                // Consumable products can be bought again and again.
                builder.AddProduct(ProductNameBonuses50, ProductType.Consumable);
                builder.AddProduct(ProductNameBonuses500, ProductType.Consumable);

                if (isCoins)
                {
                    builder.AddProduct(ProductNameCoins1000, ProductType.Consumable);
                    builder.AddProduct(ProductNameCoins3000, ProductType.Consumable);
                    builder.AddProduct(ProductNameCoins7000, ProductType.Consumable);
                    builder.AddProduct(ProductNameCoins15000, ProductType.Consumable);
                    builder.AddProduct(ProductNameCoins50000, ProductType.Consumable);
                }

                // Initialization is asynchronous; the result arrives later through OnInitialized
                // or OnInitializeFailed on this object.
                UnityPurchasing.Initialize(this, builder);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        private bool IsInitialized()
        {
            Debug.Log("PurchaseManager: IsInitialized: " + (_storeController != null && _storeExtensionProvider != null));
            // Only say we are initialized if both the Purchasing references are set.
            return _storeController != null && _storeExtensionProvider != null;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            _storeController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            _storeExtensionProvider = extensions;

            // Skips raising the event when no one has subscribed.
            if (OnPurchaseManagerInitialized != null)
            {
                OnPurchaseManagerInitialized(this, EventArgs.Empty);
            }

            SetErrorLog(string.Empty);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

            // Each listed failure reason has its own message; any other reason gets the generic
            // one.
            if (error == InitializationFailureReason.NoProductsAvailable)
            {
                SetErrorLog("There's nothing here at the moment. Please try again later.");
            }
            else if (error == InitializationFailureReason.PurchasingUnavailable)
            {
                SetErrorLog("No items to purchase at the moment. Please try again later.");
            }
            else if (error == InitializationFailureReason.AppNotKnown)
            {
                SetErrorLog("There was problem with connecting to the store. Please try again later.");
            }
            else
            {
                SetErrorLog("An error occurred. Please try again later.");
            }
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", i.definition.storeSpecificId, p));

            // A reason not listed here writes nothing, so the "Buying product in progress..." text
            // set by BuyProduct remains.
            if (p == PurchaseFailureReason.ExistingPurchasePending)
            {
                SetPurchaseLog("Error: Purchase was already in progress.");
            }
            else if (p == PurchaseFailureReason.PaymentDeclined)
            {
                SetPurchaseLog("Error: Payment was declined.");
            }
            else if (p == PurchaseFailureReason.ProductUnavailable)
            {
                SetPurchaseLog("Error: Product not available.");
            }
            else if (p == PurchaseFailureReason.PurchasingUnavailable)
            {
                SetPurchaseLog("Error: Purchasing system not available.");
            }
            else if (p == PurchaseFailureReason.SignatureInvalid)
            {
                SetPurchaseLog("Error: Couldn't validate purchase.");
            }
            else if (p == PurchaseFailureReason.UserCancelled)
            {
                SetPurchaseLog("The purchase canceled by the user.");
            }
            else if (p == PurchaseFailureReason.Unknown)
            {
                SetPurchaseLog("Error occurred. Please try again later.");
            }
        }

        /// <summary>
        /// Ids are compared ordinally with the current static names, so after the AmazonAppStore
        /// rewrite only the prefixed ids match. The 50-bonus pack sets a wait time of 2 and the 500
        /// pack 1. Any unmatched id returns Pending, which leaves the transaction unconfirmed with
        /// the store.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (string.Equals(e.purchasedProduct.definition.id, ProductNameBonuses50, StringComparison.Ordinal))
            {
                return ProcessBonusesPurchase(ProductNameBonuses50, 50, 2f);
            }

            if (string.Equals(e.purchasedProduct.definition.id, ProductNameBonuses500, StringComparison.Ordinal))
            {
                return ProcessBonusesPurchase(ProductNameBonuses500, 500, 1f);
            }

            if (string.Equals(e.purchasedProduct.definition.id, ProductNameCoins1000, StringComparison.Ordinal))
            {
                // The coin amount and promotion label come from the same IapsConfig entry that
                // BuyCoinsPopup uses to build the item, with the pack's base amount passed along.
                return ProcessCoinsPurchase(ProductNameCoins1000, IapItem.GetAmountForProduct(IapsConfig.Instance.Coins1000, 1000), IapItem.GetPromotionType(IapsConfig.Instance.Coins1000));
            }

            if (string.Equals(e.purchasedProduct.definition.id, ProductNameCoins3000, StringComparison.Ordinal))
            {
                return ProcessCoinsPurchase(ProductNameCoins3000, IapItem.GetAmountForProduct(IapsConfig.Instance.Coins3000, 3000), IapItem.GetPromotionType(IapsConfig.Instance.Coins3000));
            }

            if (string.Equals(e.purchasedProduct.definition.id, ProductNameCoins7000, StringComparison.Ordinal))
            {
                return ProcessCoinsPurchase(ProductNameCoins7000, IapItem.GetAmountForProduct(IapsConfig.Instance.Coins7000, 7000), IapItem.GetPromotionType(IapsConfig.Instance.Coins7000));
            }

            if (string.Equals(e.purchasedProduct.definition.id, ProductNameCoins15000, StringComparison.Ordinal))
            {
                return ProcessCoinsPurchase(ProductNameCoins15000, IapItem.GetAmountForProduct(IapsConfig.Instance.Coins15000, 15000), IapItem.GetPromotionType(IapsConfig.Instance.Coins15000));
            }

            if (string.Equals(e.purchasedProduct.definition.id, ProductNameCoins50000, StringComparison.Ordinal))
            {
                return ProcessCoinsPurchase(ProductNameCoins50000, IapItem.GetAmountForProduct(IapsConfig.Instance.Coins50000, 50000), IapItem.GetPromotionType(IapsConfig.Instance.Coins50000));
            }

            // Unrecognized product
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Adds to the saved FreeBonuses total, e.g. 3 saved plus a 50 pack gives 53, whereas
        /// BonusWaitTime is replaced, so the latest pack sets it.
        /// </summary>
        private PurchaseProcessingResult ProcessBonusesPurchase(string productId, int bonus, float waitTime)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));

            SetPurchaseLog("Purchase ended successfully.");

            Settings.Save<int>("FreeBonuses",
                Settings.Load<int>("FreeBonuses", 0) + bonus);

            Settings.Save<float>("BonusWaitTime", waitTime);


            // Subscribers get the bonus count and wait time after they have already been saved.
            if (OnPurchaseCompleted != null)
            {
                OnPurchaseCompleted(this,
                    new IapPurchaseEventArgs() {Type = "Bonuses", BonusCount = bonus, WaitTime = waitTime});
            }

            Analytics.CustomEvent("Purchase", new Dictionary<string, object>()
            {
                { "Type", productId }
            });

            // Complete tells Unity IAP the reward was granted so the transaction can be finished.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Unlike bonuses, coins are not saved here; crediting them is left to OnPurchaseCompleted
        /// subscribers, and the promotion label only goes to analytics.
        /// </summary>
        private PurchaseProcessingResult ProcessCoinsPurchase(string productId, int amount, string promo)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));

            SetPurchaseLog("Purchase ended successfully.");

            if (OnPurchaseCompleted != null)
            {
                OnPurchaseCompleted(this, new IapPurchaseEventArgs() {Type = "Coins", Coins = amount});
            }

            Analytics.CustomEvent("Purchase", new Dictionary<string, object>()
            {
                { "Type", productId },
                { "Promotion", promo }
            });

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Returns null when not initialized, when the id is unknown or not available to buy, or
        /// when the lookup throws.
        /// </summary>
        public ProductMetadata GetProductMetadata(string productId)
        {
            if (IsInitialized())
            {
                try
                {
                    var product = _storeController.products.WithID(productId);
                    if (product != null && product.availableToPurchase)
                    {
                        return product.metadata;
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }
            }

            return null;
        }

        /// <summary>
        /// Steps run in a fixed order: clear the message, check the country, check initialization,
        /// then look up and start the purchase. When not initialized it only logs, leaving the
        /// purchase text empty.
        /// </summary>
        public void BuyProduct(string productId)
        {
            SetPurchaseLog(string.Empty);

            if (!IsSellableCountry())
            {
                SetPurchaseLog("Sorry, we cannot sell in this country.");

                return;
            }

            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                try
                {
                    Product product = _storeController.products.WithID(productId);

                    // If the look up found a product for this device's store that has the given product ID,
                    // ... buy the product.
                    if (product != null && product.availableToPurchase)
                    {
                        // ... buy the product.
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        SetPurchaseLog("Buying product in progress...");
                        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                        _storeController.InitiatePurchase(product);
                    }
                    else
                    {
                        Debug.Log(
                            "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                        SetPurchaseLog("Error: Can't initiate the purchase. Please try later.");
                    }
                }
                catch (Exception e)
                {
                    SetPurchaseLog("Error: Can't finish the purchase. Please try later.");
                    Debug.Log(e.Message);
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        /// <summary>
        /// Both Amazon store settings pass without a country check; any other store needs the
        /// device's country to be in the fixed list of two-letter codes.
        /// </summary>
        public static bool IsSellableCountry()
        {
            if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonUnderground ||
                GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonAppStore)
            {
                return true;
            }

            string[] countryList =
            {
                "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU",
                "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB", "KR", "NO", "AL", "MA",
            };

            AndroidPlatformServices androidPlatform = new AndroidPlatformServices();

            string country = androidPlatform.GetCountry();

            Debug.Log("IsSellableCountry country: " + country);
            // Upper-casing makes the match case-insensitive, e.g. "de" matches "DE"; an empty
            // country never matches.
            if (countryList.Contains(country.ToUpper()))
            {
                Debug.Log("IsSellableCountry: true");
                return true;
            }

            Debug.Log("IsSellableCountry: false");
            return false;
        }
    }
}
