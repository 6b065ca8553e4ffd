/*
 * Registers each product of the purchasable product database with Unity IAP, then sells them one
 * purchase at a time. Initialize loads the database and starts Unity Purchasing, and OnInitialized
 * stores the controller that IsInitialized, GetProducts and BuyProductID depend on. BuyProductID
 * checks the controller, the product and any purchase already running, keeps the caller's
 * callbacks and starts the purchase. ProcessPurchase adds the pack's diamonds to the user's
 * currency and confirms the store purchase only once AddCurrency reports success. A store failure
 * or a failed save clears the callbacks and reports the failure, and each outcome is also
 * broadcast on PurchaseServiceBus.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the diamond packs of the purchasable product database through Unity IAP. A paid purchase
/// stays pending at the store until its diamonds are saved, and only then is reported as a success.
/// </summary>
public class PurchaseServiceComponent : BackendServiceComponent, IStoreListener
{
    [Tooltip("The Purchasable Product Database, loaded from Resources when the service initialises; not set in the inspector.")]
    public PurchasableProductDatabase purchasableProductDatabase;

    /// <summary>
    /// Null until OnInitialized; its presence is the whole test in IsInitialized.
    /// </summary>
    IStoreController m_StoreController;

    // Callbacks of the purchase in progress; only one purchase runs at a time.
    Action<Product> m_OnSuccess;
    /// <summary>
    /// BuyProductID treats a set m_OnSuccess as a running purchase, and both callbacks are always
    /// cleared together before an outcome is reported.
    /// </summary>
    Action<Product, string, Backend.PurchaseService.ErrorType, PurchaseFailureReason> m_OnFail;

    public override void Initialize()
    {
        // The database is loaded before the early return, so calling Initialize again reloads it
        // but does not start Unity Purchasing a second time.
        purchasableProductDatabase = Resources.Load<PurchasableProductDatabase>("PurchasableProductDatabase");
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance();
        foreach (var purchasableProduct in purchasableProductDatabase.products)
        {
            builder.AddProduct(purchasableProduct.productId);
        }
        // The store answers later through OnInitialized or OnInitializeFailed; until then every
        // BuyProductID fails with UnityPurchasingNotInialized.
        UnityPurchasing.Initialize(this, builder);
    }

    public override void CleanUp()
    {
    }

    public bool IsInitialized()
    {
        return m_StoreController != null;
    }

    public Product[] GetProducts()
    {
        // An empty array before initialization, so callers can loop over the result without
        // checking.
        return IsInitialized() ? m_StoreController.products.all : new Product[0];
    }

    public void BuyProductID(string productId, Action<Product> onSuccess, Action<Product, string, Backend.PurchaseService.ErrorType, PurchaseFailureReason> onFail)
    {
        // Missing callbacks become no-ops, so Fail and ProcessPurchase can call them without null
        // checks.
        if (onSuccess == null) { onSuccess = (Product product) => { }; }
        if (onFail == null) { onFail = (Product product, string errorMessage, Backend.PurchaseService.ErrorType errorType, PurchaseFailureReason failureReason) => { }; }
        if (!IsInitialized())
        {
            Fail(onFail, null, "Unity Purchasing wasn't initialized yet!", Backend.PurchaseService.ErrorType.UnityPurchasingNotInialized, PurchaseFailureReason.PurchasingUnavailable);
            return;
        }

        var product = m_StoreController.products.WithID(productId);
        // WithID gives null for an id the store does not know, so Fail may receive a null product
        // here.
        if (product == null || !product.availableToPurchase)
        {
            Fail(onFail, product, "Product '" + productId + "' not found or not available!", Backend.PurchaseService.ErrorType.ProductNotFoundOrNotAvailable, PurchaseFailureReason.ProductUnavailable);
            return;
        }
        // A second purchase is refused with ExistingPurchasePending, and the running purchase
        // keeps its callbacks.
        if (m_OnSuccess != null)
        {
            Fail(onFail, product, "Another purchase is in progress!", Backend.PurchaseService.ErrorType.PurchaseFailedToBeCompleted, PurchaseFailureReason.ExistingPurchasePending);
            return;
        }

        m_OnSuccess = onSuccess;
        m_OnFail = onFail;
        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        m_StoreController.InitiatePurchase(product);
    }

    void Fail(Action<Product, string, Backend.PurchaseService.ErrorType, PurchaseFailureReason> onFail, Product product, string errorMessage, Backend.PurchaseService.ErrorType errorType, PurchaseFailureReason failureReason)
    {
        onFail(product, errorMessage, errorType, failureReason);
        // The caller's callback runs first, then listeners on the bus hear of the same failure.
        PurchaseServiceBus.Broadcast(PurchaseServiceBus.Events.OnPurchaseFails, product, errorMessage);
    }

    void FailPurchaseInProgress(Product product, string errorMessage, Backend.PurchaseService.ErrorType errorType, PurchaseFailureReason failureReason)
    {
        // The callbacks are copied and cleared before onFail runs, so a new purchase can be
        // started from inside onFail without being refused as already in progress.
        var onFail = m_OnFail;
        m_OnSuccess = null;
        m_OnFail = null;
        Fail(onFail, product, errorMessage, errorType, failureReason);
    }

    #region IStoreListener

    public void OnInitialized(IStoreController controller)
    {
        m_StoreController = controller;
        Debug.Log("[PurchaseServiceComponent] Unity Purchasing initialized with " + controller.products.all.Length + " products.");
        PurchaseServiceBus.Broadcast(PurchaseServiceBus.Events.OnServiceReady);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The controller stays null, so IsInitialized stays false and no OnServiceReady is
        // broadcast.
        Debug.LogError("[PurchaseServiceComponent] Failed to initialize Unity Purchasing with error: " + error);
    }

    /// <summary>
    /// Confirmed to the store only after the diamonds are saved, so an unsaved purchase stays pending.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var product = e.purchasedProduct;
        // The store's product id is looked up in the database to get the pack's diamond count.
        var purchasableProduct = purchasableProductDatabase.products.Find((PurchasableProduct p) => p.productId == product.definition.id);

        Backend.UserInfoService.AddCurrency(purchasableProduct.numDiamonds, () =>
        {
            // The store is told the purchase is done only after the diamonds are saved; the
            // callbacks are then cleared before onSuccess runs, as in FailPurchaseInProgress.
            m_StoreController.ConfirmPendingPurchase(product);
            var onSuccess = m_OnSuccess;
            m_OnSuccess = null;
            m_OnFail = null;
            onSuccess(product);
            PurchaseServiceBus.Broadcast(PurchaseServiceBus.Events.OnPurchaseSuccess, product);
        }, (errorMessage) =>
        {
            // The purchase is not confirmed here, so the store keeps it pending, and the reason is
            // Unknown because the store side succeeded.
            FailPurchaseInProgress(product, "Unable to save user info: " + errorMessage, Backend.PurchaseService.ErrorType.UnableToSaveUserInfo, PurchaseFailureReason.Unknown);
        });

        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // The store's own failure reason is passed on unchanged.
        FailPurchaseInProgress(product, "Purchase failed: " + failureReason, Backend.PurchaseService.ErrorType.PurchaseFailedToBeCompleted, failureReason);
    }

    #endregion
}
