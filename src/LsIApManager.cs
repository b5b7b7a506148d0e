/*
 * Sells four consumable gem packs through Unity IAP and turns each completed purchase into a game
 * event. Start sets up the products and a receipt validator and begins store initialization.
 * OnInitialized stores the controller and extension provider in static fields, broadcasts
 * EVENT_STORE_INITIALIZED and starts a restore on Apple platforms. ProcessPurchase skips
 * transaction ids it has already seen, validates receipts on Android and Apple players, broadcasts
 * EVENT_STORE_BUY_GEM with the pack index and logs the purchase. The remaining helpers map a slot
 * index from 0 to 3 to a price or to gem and gold amounts from N5Config.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing.Security;
using Facebook.Unity;
using System;
using System.Collections.Generic;

public class LsIApManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static LsIApManager Static;
    // static storeController
    private static IStoreController storeController = null;
    private static IExtensionProvider extensionProvider;
    /// <summary>
    /// Each id is used on both stores and as a switch case in ProcessPurchase; productId1 to
    /// productId4 map to pack indexes 0 to 3.
    /// </summary>
    public const string productId1 = "gem_01"; //gem_01
    public const string productId2 = "gem_02"; // gem_02
    public const string productId3 = "gem_03"; // gem_03
    public const string productId4 = "gem_04"; // gem_04
    /// <summary>
    /// Built in InitializePurchasing from the embedded store data and the bundle identifier;
    /// ProcessPurchase uses it only on Android and Apple players.
    /// </summary>
    private CrossPlatformValidator validator;
    /// <summary>
    /// Transaction ids already rewarded in this session. A repeat is completed without another
    /// broadcast, and only the four known product ids are recorded.
    /// </summary>
    List<string> listRecentTransactionId = new List<string>();
    
    void Awake()
    {
        Static = this;
    }

    void OnDestroy()
    {
        Static = null;
    }

    // Use this for initialization
    void Start()
    {
        // Initialization is asynchronous; OnInitialized or OnInitializeFailed answers later.
        InitializePurchasing();
    }

    private bool IsInitialized()
    {
        // Both are set together in OnInitialized, so this stays false until initialization
        // succeeds, including after a failure.
        return storeController != null && extensionProvider != null;
    }

    public void InitializePurchasing()
    {
        // Returns early only after a successful initialization.
        if (IsInitialized()) return;
        
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);
        // Each pack is consumable, and the same id is registered for the Apple App Store and
        // Google Play.
        builder.AddProduct(productId1, ProductType.Consumable, new IDs()
        {
            { productId1, "AppleAppStore" },
            { productId1, "GooglePlay" },
        });
        builder.AddProduct(productId2, ProductType.Consumable, new IDs()
        {
            { productId2, "AppleAppStore" },
            { productId2, "GooglePlay" },
        });
        builder.AddProduct(productId3, ProductType.Consumable, new IDs()
        {
            { productId3, "AppleAppStore" },
            { productId3, "GooglePlay" },
        });
        builder.AddProduct(productId4, ProductType.Consumable, new IDs()
        {
            { productId4, "AppleAppStore" },
            { productId4, "GooglePlay" },
        });
        
        {
            validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.bundleIdentifier);
        }
        // Passing this makes the component the listener that receives OnInitialized,
        // ProcessPurchase and the failure callbacks.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Starts a purchase only when the store is initialized and the product exists and is
    /// available. Every failure path only logs a warning and broadcasts nothing; the outcome
    /// arrives later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                Product product = storeController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.LogWarning("LsIApManager - " + string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    storeController.InitiatePurchase(product);
                }
                else
                {
                    Debug.LogWarning("LsIApManager - " + "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.LogWarning("LsIApManager - " + "BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("LsIApManager - " + "BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchase()
    {
        if (!IsInitialized())
        {
            Debug.LogWarning("LsIApManager - " + "RestorePurchases FAIL. Not initialized.");
            return;
        }
        
        // Only Apple players take this path; elsewhere no restore request is made.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.LogWarning("LsIApManager - " + "RestorePurchases started ...");

            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs, and its result does not say which items came back.
            apple.RestoreTransactions((result) =>
            {
                Debug.LogWarning("LsIApManager - " + "RestorePurchases continuing: " + result +
                                  ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
        }
        
    }

    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        Debug.LogWarning(("LsIApManager - " + "OnInitialized : PASS"));

        // Overall Purchasing system, configured with products for this application.
        storeController = sc;
        // Store specific subsystem, for accessing device-specific store features.
        extensionProvider = ep;

        // Sent after the controller is stored, so listeners that call GetPriceFromGemStore get
        // store prices instead of the fallback.
        LsEventListener.Broadcast("EVENT_STORE_INITIALIZED");

        // Called on each successful initialization; on platforms other than Apple it does nothing.
        RestorePurchase();
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        // Only logged. The static fields stay null, so purchases are refused and prices fall back
        // to the placeholder.
        Debug.LogWarning("LsIApManager - " + "OnInitializeFailed InitializationFailureReason:" + reason);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // iOS > Xcode에서 Edit Scheme Test에 설정해두면 두번 호출되므로 두번 돈 받으니 때문에 비교구문 추가함 
        if(listRecentTransactionId.Contains(args.purchasedProduct.transactionID) == true)
         {
             // Completing a repeated transaction closes it with the store without a second reward.
             return PurchaseProcessingResult.Complete;
         }
        
        // A consumable product has been purchased by this user.
        Debug.LogWarning(string.Format("LsIApManager - "+"ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        // Receipts are validated only on these players; elsewhere, for example in the editor, the
        // reward follows without a receipt check.
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // The loop below only logs receipt fields, so any receipt that passes Validate is
            // accepted.
            try
            {
            // Validate purchase
            var result = validator.Validate(args.purchasedProduct.receipt);
            
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            
                GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                if (null != google)
                {
                    Debug.Log(google.purchaseState);
                    Debug.Log(google.purchaseToken);
                }
                
                AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                if (null != apple)
                {
                    Debug.Log(apple.originalTransactionIdentifier);
                    Debug.Log(apple.subscriptionExpirationDate);
                    Debug.Log(apple.cancellationDate);
                    Debug.Log(apple.quantity);
                }
            }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                // An invalid receipt is still completed, which closes the transaction without
                // granting gems or recording its id.
                return PurchaseProcessingResult.Complete;
            }
        }

        // Pack index 0 to 3 follows productId1 to productId4; an unknown id gets no broadcast and
        // is not recorded.
        switch (args.purchasedProduct.definition.id)
        {
            case productId1:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 0);
                // The id is recorded after the broadcast, so a repeat of this transaction is
                // caught by the check at the top.
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
            case productId2:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 1);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
            case productId3:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 2);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
            case productId4:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 3);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
        }

        // Deliver
        Product product = storeController.products.WithID(args.purchasedProduct.definition.id);
        // The product is looked up again for its price and currency; if it is missing, the
        // purchase still completes, just without the purchase log below.
        if (product != null)
        {
            var logParams = new Dictionary<string, object>();
            logParams["mygame_packagename"] = "Android - com.pelvovel.p007 : " + product.definition.storeSpecificId;    // storeSpecificId
            // The decimal price is converted to float for the logging call, and the store-specific
            // id goes in the parameters.
            FB.LogPurchase(decimal.ToSingle(product.metadata.localizedPrice), product.metadata.isoCurrencyCode, logParams);
            Debug.Log("Param - " + logParams["mygame_packagename"]);
            Debug.Log("Price - " + decimal.ToSingle(product.metadata.localizedPrice));
            Debug.Log("Currency - " + product.metadata.isoCurrencyCode);
        }
      
        // Sent for every purchase that reaches this point, including unknown product ids.
        Analytics.CustomEvent("iap_verified", new Dictionary<string, object>
        {
          { "platform", 1 }
        });

        // Complete tells the store the purchase is consumed, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed.
        Debug.LogWarning(("LsIApManager - " + string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason)));
        // Listeners receive neither the product nor the reason with this event.
        LsEventListener.Broadcast("EVENT_STORE_BUY_GEM_FAIL");
    }

    /// <summary>
    /// my methods
    /// </summary>
    public string GetPriceFromGemStore(int index)  
        {
            Product product = null;
            // Returned when the store is not initialized or the product is not found.
            string returnString = "??$";

            // Any index other than 1, 2 or 3, negatives included, falls back to the first product.
            string productId =
            (index == 3) ? LsIApManager.productId4 :    // index 3
            (index == 2) ? LsIApManager.productId3 :    // index 2
            (index == 1) ? LsIApManager.productId2 :    // index 1
            LsIApManager.productId1;                    // index 0

            if (IsInitialized())
                product = storeController.products.WithID(productId);

            if (product != null)
            {
                // metadata
                returnString = product.metadata.localizedPriceString; // localizedPriceString
            }

            return returnString;
        }

        public int GetGiveGemFromGemStore(int index)  
        {
            // Same index rule, so out-of-range values give the index 0 amount; the values are read
            // from N5Config.Static.
            int retInt =
            (index == 3) ? N5Config.Static.storeGemNumberProduct3 :    // index 3
            (index == 2) ? N5Config.Static.storeGemNumberProduct2 :    // index 2
            (index == 1) ? N5Config.Static.storeGemNumberProduct1 :    // index 1
                            N5Config.Static.storeGemNumberProduct0;    // index 0

            return retInt;
        }

        public int GetGiveGoldFromGoldStore(int index)  
        {
            // Same index rule as the gem amounts, so an unknown index gives the slot 0 gold
            // amount.
            int retInt = 
            (index == 3) ? N5Config.Static.storeGoldGiveGoldForGold3 :    // index 3
            (index == 2) ? N5Config.Static.storeGoldGiveGoldForGold2 :    // index 2
            (index == 1) ? N5Config.Static.storeGoldGiveGoldForGold1 :    // index 1
                            N5Config.Static.storeGoldGiveGoldForGold0;    // index 0

            return retInt;
        }

        public int GetUseGemFromGoldStore(int index)  
        {
            // Gem cost of each gold slot, with the same fallback to slot 0.
            int retInt = 
            (index == 3) ? N5Config.Static.storeGoldUseGemForGold3 :    // index 3
            (index == 2) ? N5Config.Static.storeGoldUseGemForGold2 :    // index 2
            (index == 1) ? N5Config.Static.storeGoldUseGemForGold1 :    // index 1
                            N5Config.Static.storeGoldUseGemForGold0;    // index 0

            return retInt;
        }
}
