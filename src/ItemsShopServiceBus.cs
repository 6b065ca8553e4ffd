/*
 * Event bus on which the item shop reports bought decks, failed purchases with their message and
 * error type, and the end of price database loading.
 */
using UnityEngine;

public class ItemsShopServiceBus : EBus<ItemsShopServiceBus.IHandler, ItemsShopServiceBus.Traits>
{
    public enum Events
    {
        OnBuyDeckSuccess,
        OnBuyDeckFails,
        OnServiceReady
    }
    
    public interface IHandler
    {
        void OnBuyDeckSuccess(int deckId);

        void OnBuyDeckFails(int deckId, string errorMessage, Backend.ItemsShopService.ErrorType errorType);

        void OnServiceReady();
    }

    public class Traits : EBusTraits
    {
        public static EBusAddressPolicy AddressPolicy;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
    }
}
