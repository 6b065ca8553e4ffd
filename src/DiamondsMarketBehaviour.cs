/*
 * Lists the store products offered by the backend purchase service in paged slots, each with its
 * name, image and localized price. A click blocks input, opens the waiting screen and only then
 * starts the purchase. The success or failure callback closes the waiting screen, hides the market
 * and shows a result message; dismissing it shows the market again. Failures are told apart first
 * by the backend error type and then, for store failures, by Unity IAP's PurchaseFailureReason.
 */
using System;
using UnityEngine;

public class DiamondsMarketBehaviour : MarketBehaviour
{
    protected override void OnCloseClick()
    {
        MarketAnimationController.Close(MarketAnimationController.MarketType.Diamonds);
    }

    protected override void OnBackgroundClick()
    {
        MarketAnimationController.Close(MarketAnimationController.MarketType.Diamonds);
    }

    /// <summary>
    /// item is the global index into the purchasable products list, which GetItemsCount also
    /// counts, so SetupPage keeps it in range. The price text comes from the store product looked
    /// up by the same id, not from the purchasable entry.
    /// </summary>
    protected override void SetItem(int item, int page, MarketItemUISlot slot)
    {
        var purchasableProduct = Backend.PurchaseService.GetPurchasableProducts()[item];

        slot.id = purchasableProduct.productId;
        slot.description.text = purchasableProduct.name;
        slot.image.sprite = purchasableProduct.image;

        var product = Backend.PurchaseService.GetProductById(purchasableProduct.productId);
        slot.actionButtonText.text = product.metadata.localizedPriceString;

        // Clearing first keeps a reused slot from also buying a product it showed on an earlier
        // page. The handler captures the product from this call, so the next SetItem on the slot
        // replaces it along with the listener.
        slot.actionButton.onClick.RemoveAllListeners();
        slot.actionButton.onClick.AddListener(() =>
        {
            Debug.Log("Buying: " + purchasableProduct.productId);
            BuydItemFromBackend(purchasableProduct.productId);
        });
    }

    protected override int GetItemsCount()
    {
        return Backend.PurchaseService.GetPurchasableProducts().Count;
    }

    /// <summary>
    /// BuyProduct runs inside the Open callback, once the waiting screen is up. Exactly one of
    /// OnPurchaseSuccess or OnPurchaseFails is expected to finish the flow.
    /// </summary>
    private void BuydItemFromBackend(string productId)
    {
        GetComponent<ScreenBehaviours>().BlockInput();
        WaitingBackendResponseScreenBehaviours.Open(() =>
        {
            Backend.PurchaseService.BuyProduct(
                productId,
                OnPurchaseSuccess,
                OnPurchaseFails);
        });
    }

    /// <summary>
    /// The diamond counter is reread when the success message is dismissed, just before the market
    /// is shown again.
    /// </summary>
    private void OnPurchaseSuccess(UnityEngine.Purchasing.Product product)
    {
        var productPurchase = Backend.PurchaseService.GetPurchasableProductById(product.definition.id);

        WaitingBackendResponseScreenBehaviours.RequestClose(() =>
        {
            Debug.Log("Have fun with your purchase!");

            MarketAnimationController.Hide(() =>
            {
                var floatingMessageParams = new FloatingMessageParams
                {
                    title = "Purchase succeded!",
                    message = "Have fun with your\npurchase!",
                    buttonMessage = "Continue",
                    onEndAction = (a) =>
                    {
                        m_DiamondsBehaviours.RefreshUI();
                        MarketAnimationController.Show();
                    }
                };

                FloatingMessage.Show(floatingMessageParams);
            });
        });
    }

    /// <summary>
    /// failureReason is consulted only when errorType is PurchaseFailedToBeCompleted; every other
    /// error type picks its message from errorType alone.
    /// </summary>
    private void OnPurchaseFails(UnityEngine.Purchasing.Product product, string errorMessage,
        Backend.PurchaseService.ErrorType errorType,
        UnityEngine.Purchasing.PurchaseFailureReason failureReason)
    {
        WaitingBackendResponseScreenBehaviours.RequestClose(() =>
        {
            var msg = "It was not possible to buy 1 diamond. ErrorType: " + errorType + " | error message: " + errorMessage;
            Debug.LogError(msg);

            MarketAnimationController.Hide(() =>
            {
                string floatingMessageTitle, floatingMessageMessage;

                // A pending duplicate, a user cancel and a declined payment each get their own
                // text. The two unavailability errors share the general "Purchase failed!" title
                // with the remaining store reasons.
                switch (errorType)
                {
                    case Backend.PurchaseService.ErrorType.UnableToSaveUserInfo:
                        floatingMessageTitle = "Sync problems!";
                        floatingMessageMessage = "Please check you connection.";
                        break;
                    case Backend.PurchaseService.ErrorType.PurchaseFailedToBeCompleted:
                        switch (failureReason)
                        {
                            case UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending:
                                floatingMessageTitle = "Purchase failed!";
                                floatingMessageMessage = "There is a pending request\nto this purchase already.";
                                break;
                            case UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled:
                                floatingMessageTitle = "Purchase cancelled!";
                                floatingMessageMessage = "No money was taken\nfrom your account.";
                                break;
                            case UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined:
                                floatingMessageTitle = "Payment declined!";
                                floatingMessageMessage = "No money was taken\nfrom your account.";
                                break;
                            case UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable:
                            case UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable:
                            case UnityEngine.Purchasing.PurchaseFailureReason.SignatureInvalid:
                            case UnityEngine.Purchasing.PurchaseFailureReason.Unknown:
                            default:
                                // Reasons not listed, such as a duplicate transaction, get the
                                // general failure message.
                                floatingMessageTitle = "Purchase failed!";
                                floatingMessageMessage = "No money was taken\nfrom your account.";
                                break;
                        }
                        break;
                    case Backend.PurchaseService.ErrorType.ProductNotFoundOrNotAvailable:
                    case Backend.PurchaseService.ErrorType.UnityPurchasingNotInialized:
                        floatingMessageTitle = "Purchase failed!";
                        floatingMessageMessage = "No money was taken from your account.";
                        break;
                    default:
                        // Error types not listed throw here.
                        throw new ArgumentOutOfRangeException("errorType", errorType, null);
                }

                var floatingMessageParams = new FloatingMessageParams
                {
                    title = floatingMessageTitle,
                    message = floatingMessageMessage,
                    buttonMessage = "Continue",
                    onEndAction = (a) => { MarketAnimationController.Show(); }
                };

                FloatingMessage.Show(floatingMessageParams);
            });
        });
    }
}
