/*
 * Sets up Unity IAP with consumable products named in a supplied list, starts purchases, and sends
 * each accepted purchase's receipt to the server for validation through MultiPlayerManager.
 * InitializePurchasing must run first. UnityPurchasing then calls OnInitialized, which stores the
 * controller and copies store metadata onto MultiPlayerManager's inAppData list. A purchase
 * records its product id, and ProcessPurchase keeps a receipt only when the callback's id matches
 * that record, then hands it off a second later. If no socket is open, the receipt waits while a
 * connection is requested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppManager : MonoBehaviour, IStoreListener
{
    public static InAppManager instance;

    /// <summary>
    /// Static, so the store connection outlives any one component; both fields must be set for
    /// IsInitialized to report true.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Set just before InitiatePurchase so that ProcessPurchase can tell this purchase apart from
    /// any other product it is handed.
    /// </summary>
    public static string currentPurchaseID;

    public static bool isInAppDataFetchedFromServer;
    public static bool isInAppDataUIPrepared;
    public static bool isInAppDataRegistered;

    /// <summary>
    /// Holds the receipt between ProcessPurchase and its delayed hand-off, and is cleared only once
    /// the receipt has been sent for validation.
    /// </summary>
    public string lastPurchaseReciipt;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }



    /// <summary>
    /// Returns at once after a successful initialization, so a later list does not re-register
    /// products. Every entry becomes a consumable keyed by its productName, and the result arrives
    /// asynchronously in OnInitialized or OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing(List<InAppData> recievedInAppData)
    {
        Debug.Log("In app products are initializing..");
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        List<ProductDefinition> allProducts = new List<ProductDefinition>();

        for (int i = 0; i < recievedInAppData.Count; i++)
        {
            allProducts.Add(new ProductDefinition(recievedInAppData[i].productName, ProductType.Consumable));
        }
        builder.AddProducts(allProducts);

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// productIndex indexes MultiPlayerManager's inAppData, not the list that was passed to
    /// InitializePurchasing.
    /// </summary>
    public void BuyProductWithIndex(int productIndex)
    {
        BuyProductID(MultiPlayerManager.instance.inAppData[productIndex].productName);
    }

    private void BuyProductID(string productId)
    {       
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                currentPurchaseID = productId;
                AILog(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                AILog("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            AILog("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            AILog("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            AILog("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) => {AILog("RestorePurchases continuing: " 
                + result + ". If no further messages, no purchases available to restore."); });
        }
        else
        {
            AILog("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        AILog("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        for (int j = 0; j < controller.products.all.Length; j++)
        {
            // Metadata is matched by product id into MultiPlayerManager's list; entries the store
            // did not return keep whatever productMetadata they already had.
            for (int k = 0; k < MultiPlayerManager.instance.inAppData.Count; k++)
            {
                if (MultiPlayerManager.instance.inAppData[k].productName == controller.products.all[j].definition.id)
                {
                    MultiPlayerManager.instance.inAppData[k].productMetadata = controller.products.all[j].metadata;
                }
            }
        }
        // Set only on success; OnInitializeFailed only logs, so the flag stays false in that case.
        isInAppDataRegistered = true;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        AILog("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Both branches return Complete, so the store treats the transaction as finished whether or
    /// not the id matched currentPurchaseID; only a matching id keeps the receipt.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, currentPurchaseID, StringComparison.Ordinal))
        {
            AILog(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("METADATA {[ ISO Currency Code = " + args.purchasedProduct.metadata.isoCurrencyCode
                + "][ LocalizedDescription = " + args.purchasedProduct.metadata.localizedDescription
                + "][ LocalizedPrice = " + args.purchasedProduct.metadata.localizedPrice
                + "][ LocalizedPriceString = " + args.purchasedProduct.metadata.localizedPriceString
                + "][ LocalizedTitle = " + args.purchasedProduct.metadata.localizedTitle + "]}");

            Debug.Log("IN APP RECIEPT received");

            lastPurchaseReciipt = args.purchasedProduct.receipt;

            // Invoke finds the method by its name string, so renaming
            // PerformPendingTaskOfInAppPurchase breaks this hand-off without any compile error.
            Invoke("PerformPendingTaskOfInAppPurchase", 1);
        }
        else
        {
            AILog(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        AILog(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    void AILog(string logMessage)
    {
        Debug.Log("AI : " + logMessage);
    }


    /// <summary>
    /// Turns a product id into its coin amount by parsing the matching productValue. With no
    /// matching id it returns 1, and a non-numeric productValue throws.
    /// </summary>
    public int BoughtCoin(string boughtProductId)
    {
        for (int i = 0; i < MultiPlayerManager.instance.inAppData.Count; i++)
        {
            if (String.Equals(MultiPlayerManager.instance.inAppData[i].productName, boughtProductId, StringComparison.Ordinal))
            {
                return int.Parse(MultiPlayerManager.instance.inAppData[i].productValue);
            }
        }

        return 1;
    }


    /// <summary>
    /// When the socket is not open, the receipt stays in lastPurchaseReciipt and only a new
    /// connection is requested.
    /// </summary>
    void PerformPendingTaskOfInAppPurchase()
    {
        if(MultiPlayerManager.instance.IsSocketAvailableAndOpen())
        {
            MainScreenScripts.instanse.showProgressBar("Processing..");
            MultiPlayerManager.instance.RequestRecieptValidation(lastPurchaseReciipt);
            lastPurchaseReciipt = string.Empty;
        }
        else
        {
            MainScreenScripts.instanse.showProgressBar("Synchronizing..");
            MultiPlayerManager.instance.CreateSocketConnection();
        }
    }
}
