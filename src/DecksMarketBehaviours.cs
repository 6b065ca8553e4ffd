/*
 * Runs the deck shop page. Each deck in the preview database fills one paged slot, and its action
 * button shows one of three states: buy, use or in use. The state comes from the owned deck list
 * and the selected deck id kept in player prefs. Buying goes through a confirmation dialog, then
 * the waiting screen, then the backend request. The success or failure callback closes the waiting
 * screen, hides the market, shows a result message and shows the market again. Selecting a deck
 * rewrites the stored id and restyles the old and new slots in place, without rebuilding the page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DecksMarketBehaviours : MarketBehaviour
{
    [Header("Item button's images")]
    [Tooltip("Sprite used for decks that can be purchased.")]
    public Sprite purchasableButtonImage;
    [Tooltip("Sprite used for decks that have been purchased but are not in use.")]
    public Sprite usableButtonImage;
    [Tooltip("Sprite used for the deck that is currently being used.")]
    public Sprite inUseeButtonImage;
    [Tooltip("Sprite used in the confirmation dialog.")]
    public Sprite purchaseConfirmationIcon;

    /// <summary>
    /// The selection is checked before base.Awake because the base fills the first page, and
    /// SetItem compares each deck with the selected id. A selected deck the user does not own falls
    /// back to deck 0 before any slot is styled.
    /// </summary>
    void Awake()
    {
        if (Backend.UserInfoService.userInfo.decks.Contains(Backend.PlayerPrefsService.PlayerPrefsDataset.SelectedDeck) == false) 
        {
            Backend.PlayerPrefsService.PlayerPrefsDataset.SelectedDeck = 0;
        }

        base.Awake();
    }

    /// <summary>
    /// The new id is stored before restyling. If either deck has no slot, FindItemById gives null
    /// and SetMarketItemStatus skips it; SetItem later styles that deck from the stored id when it
    /// is laid out.
    /// </summary>
    void SelectDeck(int deckId)
    {
        var oldDeck = Backend.PlayerPrefsService.PlayerPrefsDataset.SelectedDeck;

        Backend.PlayerPrefsService.PlayerPrefsDataset.SelectedDeck = deckId;

        SetMarketItemStatus(FindItemById(oldDeck), MarketItemStatus.Usable);
        SetMarketItemStatus(FindItemById(deckId), MarketItemStatus.InUse);
    }

    /// <summary>
    /// Slots are reused across pages, so each state clears the button's listeners before adding its
    /// own. Without that, a slot would still fire handlers for decks it showed earlier. The InUse
    /// state adds no listener, so its button does nothing when clicked.
    /// </summary>
    void SetMarketItemStatus(MarketItemUISlot marketItem, MarketItemStatus status)
    {
        if (marketItem == null)
        {
            return;
        }

        switch (status)
        {
            case MarketItemStatus.Purchasable:

                marketItem.actionButtonBackground.sprite = purchasableButtonImage;
                marketItem.actionButtonIcon.gameObject.SetActive(true);
                marketItem.actionButtonText.gameObject.SetActive(true);
                marketItem.actionButtonAlternativeText.gameObject.SetActive(false);

                marketItem.actionButton.onClick.RemoveAllListeners();
                // marketItem.id is read when the button is clicked, so the handler follows
                // whatever deck the slot holds at that moment.
                marketItem.actionButton.onClick.AddListener(() =>
                {
                    Debug.Log("Buying deck: " + marketItem.id);

                    // The dialog label reuses the price text that SetItem wrote on the slot. The
                    // callback gets whether the user confirmed; a dismissal returns before input
                    // is blocked or the backend is called.
                    var floatingMessageParams = new FloatingMessageParams
                    {
                        title = "Buy deck",
                        icon = marketItem.image.sprite,
                        buttonIcon = purchaseConfirmationIcon,
                        buttonMessage = marketItem.actionButtonText.text,
                        onEndAction = confirmationClicked =>
                        {
                            if (confirmationClicked == false)
                            {
                                return;
                            }

                            GetComponent<ScreenBehaviours>().BlockInput();

                            // The backend purchase starts only inside the Open callback, once the
                            // waiting screen is up. One of the two result callbacks ends the flow.
                            WaitingBackendResponseScreenBehaviours.Open(() =>
                            {
                                Backend.ItemsShopService.BuyDeck((int) marketItem.id, OnBuyDeckSuccess,
                                    OnBuyDeckFails);
                            });
                        }
                    };

                    FloatingMessage.Show(floatingMessageParams);
                });
                break;
            // An owned deck that is not selected shows the "use" text instead of the icon and
            // price, and a click makes it the selected deck.
            case MarketItemStatus.Usable:

                marketItem.actionButtonBackground.sprite = usableButtonImage;
                marketItem.actionButtonAlternativeText.text = "use";
                marketItem.actionButtonAlternativeText.gameObject.SetActive(true);
                marketItem.actionButtonIcon.gameObject.SetActive(false);
                marketItem.actionButtonText.gameObject.SetActive(false);

                marketItem.actionButton.onClick.RemoveAllListeners();
                marketItem.actionButton.onClick.AddListener(() =>
                {
                    SelectDeck((int) marketItem.id);
                });
                break;
            case MarketItemStatus.InUse:

                marketItem.actionButtonBackground.sprite = inUseeButtonImage;
                marketItem.actionButtonAlternativeText.text = "in use";
                marketItem.actionButtonAlternativeText.gameObject.SetActive(true);
                marketItem.actionButtonIcon.gameObject.SetActive(false);
                marketItem.actionButtonText.gameObject.SetActive(false);

                marketItem.actionButton.onClick.RemoveAllListeners();
                break;
            default:
                // An undefined status value only logs, and the slot keeps the look and listeners
                // it already had.
                Debug.LogError("[DecksMarketBehaviours] Status [" + status + "] is not valid.");
                break;
        }
    }

    protected override void OnCloseClick()
    {
        MarketAnimationController.Close(MarketAnimationController.MarketType.Deck);
    }

    protected override void OnBackgroundClick()
    {
        MarketAnimationController.Close(MarketAnimationController.MarketType.Deck);
    }

    /// <summary>
    /// item is the global index into the deck preview database; SetupPage keeps it below
    /// GetItemsCount. The price text is written for every slot, but only the Purchasable state
    /// shows it. Example: an unowned deck becomes Purchasable; an owned deck equal to SelectedDeck
    /// becomes InUse; any other owned deck becomes Usable.
    /// </summary>
    protected override void SetItem(int item, int page, MarketItemUISlot slot)
    {
        var deckPreview = DeckManager.GetDeckPreviewDatabase().items[item];

        slot.id = deckPreview.id;
        slot.image.sprite = deckPreview.previewSprite;

        slot.actionButtonText.text = Backend.ItemsShopService.GetDeckPrice(deckPreview.id).ToString();

        if (Backend.UserInfoService.userInfo.decks.Contains(deckPreview.id) == false)
        {
            SetMarketItemStatus(slot, MarketItemStatus.Purchasable);
        }
        else
        {
            if (Backend.PlayerPrefsService.PlayerPrefsDataset.SelectedDeck == deckPreview.id)
            {
                SetMarketItemStatus(slot, MarketItemStatus.InUse);
            }
            else
            {
                SetMarketItemStatus(slot, MarketItemStatus.Usable);
            }
        }
    }

    /// <summary>
    /// The base class derives the page count from this value, so it must count the same list that
    /// SetItem indexes.
    /// </summary>
    protected override int GetItemsCount()
    {
        return DeckManager.GetDeckPreviewDatabase().items.Count;
    }

    /// <summary>
    /// The new deck is selected, the diamond counter reread and the market shown again only when
    /// the user dismisses the success message. The dialog's result argument is ignored.
    /// </summary>
    void OnBuyDeckSuccess(int deckId)
    {
        WaitingBackendResponseScreenBehaviours.RequestClose(() =>
        {
            Debug.Log(string.Format("Deck {0} bought successfuly", deckId));
            Debug.Log("UserInfo: " + Backend.UserInfoService.userInfo.numDiamonds);

            MarketAnimationController.Hide(() =>
            {
                var floatingMessageParams = new FloatingMessageParams
                {
                    title = "Purchase succeded!",
                    message = "Have fun with your\nnew deck!",
                    buttonMessage = "Continue",
                    onEndAction = (a) =>
                    {
                        SelectDeck(deckId);
                        m_DiamondsBehaviours.RefreshUI();
                        MarketAnimationController.Show();
                    }
                };

                FloatingMessage.Show(floatingMessageParams);
            });
        });
    }

    /// <summary>
    /// Follows the same close, hide, message and show sequence as the success path, but leaves the
    /// selection and the slots unchanged.
    /// </summary>
    void OnBuyDeckFails(int deckId, string errorMessage, Backend.ItemsShopService.ErrorType errorType)
    {
        WaitingBackendResponseScreenBehaviours.RequestClose(() =>
        {
            Debug.LogError(string.Format("Error [{0}] with type [{1}]", errorMessage, errorType));

            MarketAnimationController.Hide(() =>
            {
                var deckPreview = DeckManager.GetDeckPreview(deckId);

                string floatingMessageTitle, floatingMessageMessage;

                // The three service-side errors share one message. Any error type not listed
                // throws ArgumentOutOfRangeException inside the hide callback, and no message is
                // shown for it.
                switch (errorType)
                {
                    case Backend.ItemsShopService.ErrorType.AlreadyBought:
                        floatingMessageTitle = "Deck already purchased!";
                        floatingMessageMessage = "You already have\nthis Deck.";
                        break;
                    case Backend.ItemsShopService.ErrorType.NotEnoughDiamonds:
                        floatingMessageTitle = "Not enough diamonds!";
                        floatingMessageMessage = "Not enough diamonds\nto buy this deck.";
                        break;
                    case Backend.ItemsShopService.ErrorType.UnableToSaveUserInfo:
                    case Backend.ItemsShopService.ErrorType.DeckPriceEntryNotLoaded:
                    case Backend.ItemsShopService.ErrorType.ServiceNotInitialized:
                        floatingMessageTitle = "Connection failure!";
                        floatingMessageMessage = "No diamonds was taken\nfrom your account.";
                        break;
                    default:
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

    /// <summary>
    /// These are the three looks of a slot's action button. SetItem chooses one when a page is laid
    /// out, and SelectDeck changes them afterwards.
    /// </summary>
    private enum MarketItemStatus
    {
        Purchasable,
        Usable,
        InUse
    }
}
