/*
 * Event bus that carries the id of a selected deck to OnDeckSelected handlers.
 */
using UnityEngine;

public class PlayerPrefsServiceBus : EBus<PlayerPrefsServiceBus.IHandler, PlayerPrefsServiceBus.Traits>
{
    public enum Events
    {
        OnDeckSelected
    }
    
    public interface IHandler
    {
        void OnDeckSelected(int selectedDeckId);
    }

    public class Traits : EBusTraits
    {
        public static EBusAddressPolicy AddressPolicy;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
    }
}
