/*
 * Component behind Backend.ItemsShopService. It loads the deck price database from an asset bundle
 * and buys decks as GameSparks virtual goods paid with currency type 1. Loading starts once the
 * asset bundle manager reports it is initialized, and OnServiceReady is broadcast on
 * ItemsShopServiceBus when the database is in place. A purchase first checks that the deck has a
 * price entry, then sends the buy request, and on success updates the shared
 * UserInfoService.userInfo. Outcomes go to both the callbacks and the bus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using UnityEngine;

public class ItemShopServiceComponent : BackendServiceComponent, AssetBundleManagerBus.IHandler
{
    public DeckPriceDatabase deckPriceDatabase;
	
    AssetBundles.AssetBundleLoadAllAssetsOperation loadOperation;
    
    /// <summary>
    /// Connects to AssetBundleManagerBus to receive OnInitializeComplete, and calls that method
    /// directly when the manager is already initialized.
    /// </summary>
    public override void Initialize()
    {
        AssetBundleManagerBus.Connect(this);
        if (AssetBundles.AssetBundleManager.IsInitialized())
        {
            OnInitializeComplete();
        }
    }

    public override void CleanUp()
    {
        AssetBundleManagerBus.Disconnect(this);
    }


    public void OnInitializeComplete()
    {
        StartCoroutine(LoadkDeckPriceDatabase());
    }

    /// <summary>
    /// Waits for the bundle load, takes its first asset as the database, and then announces that
    /// the service is ready.
    /// </summary>
    IEnumerator LoadkDeckPriceDatabase()
    {
        loadOperation = AssetBundles.AssetBundleManager.LoadAllAssetsAsync("deck-price-database", typeof(DeckPriceDatabase));
        yield return loadOperation;
        deckPriceDatabase = loadOperation.GetAsset<DeckPriceDatabase>(0);
        ItemsShopServiceBus.Broadcast(ItemsShopServiceBus.Events.OnServiceReady);
    }

    /// <summary>
    /// The price entry only confirms that the deck is known. The server decides the charge, and the
    /// local balance is reduced by the amount the response reports as consumed.
    /// </summary>
    public void BuyDeck(int deckId, Action<int> onSuccess, Action<int, string, Backend.ItemsShopService.ErrorType> onFail)
    {
        var deckInfo = deckPriceDatabase.items.Find((DeckPriceEntry deckPrice) => deckPrice.id == deckId);
        if (deckInfo == null)
        {
            onFail(deckId, "DeckPriceEntry wasn't loaded yet!", Backend.ItemsShopService.ErrorType.DeckPriceEntryNotLoaded);
            ItemsShopServiceBus.Broadcast(ItemsShopServiceBus.Events.OnBuyDeckFails, deckId, "DeckPriceEntry wasn't loaded yet!", Backend.ItemsShopService.ErrorType.DeckPriceEntryNotLoaded);
            return;
        }
        // The short code uses the same prefix that UserInfoService.LoadItems strips off to rebuild
        // the owned deck ids.
        new BuyVirtualGoodsRequest().SetCurrencyType(1).SetQuantity(1).SetShortCode("melvevia_deck_" + deckId).Send((response) =>
        {
            if (!response.HasErrors)
            {
                Backend.UserInfoService.userInfo.decks.Add(deckId);
                DeckManager.LoadDeckAssync(deckId);
                onSuccess(deckId);
                ItemsShopServiceBus.Broadcast(ItemsShopServiceBus.Events.OnBuyDeckSuccess, deckId);
                // This deduction comes after onSuccess and the broadcast, so handlers there still
                // read the balance from before the purchase; a null amount deducts nothing.
                Backend.UserInfoService.userInfo.numDiamonds -= (int) (response.CurrencyConsumed ?? 0);
                return;
            }
            var errors = response.Errors;
            Debug.LogError("[ItemShotServiceComponent] Failed to BuyDeck with error: " + errors.JSON);
            string errorMessage;
            Backend.ItemsShopService.ErrorType errorType;
            // Errors are checked in this order: a quantity error means the deck is already owned,
            // a currency1 error means too few diamonds, and anything else maps to
            // UnableToSaveUserInfo.
            if (errors.ContainsKey("quantity"))
            {
                errorMessage = "Deck already bought!";
                errorType = Backend.ItemsShopService.ErrorType.AlreadyBought;
            }
            else if (errors.ContainsKey("currency1"))
            {
                errorMessage = "Insufficient diamonds.";
                errorType = Backend.ItemsShopService.ErrorType.NotEnoughDiamonds;
            }
            else
            {
                errorMessage = "Unable to process transaction";
                errorType = Backend.ItemsShopService.ErrorType.UnableToSaveUserInfo;
            }
            
            onFail(deckId, errorMessage, errorType);
            ItemsShopServiceBus.Broadcast(ItemsShopServiceBus.Events.OnBuyDeckFails, deckId, errorMessage, errorType);
        });
    }

    /// <summary>
    /// Returns the price in the database entry for deckId, so the database must already be loaded.
    /// </summary>
    public int GetDeckPrice(int deckId)
    {
        var deckInfo = deckPriceDatabase.items.Find((DeckPriceEntry deckPrice) => deckPrice.id == deckId);
        return deckInfo.price;
    }

    /// <summary>
    /// True once the asset load operation has finished.
    /// </summary>
    public bool IsReady()
    {
        return loadOperation != null && loadOperation.IsDone();
    }
}
