/*
 * Event bus for Backend state changes; handlers receive the old and the new state each time
 * Backend.CurrentState is assigned.
 */
using UnityEngine;

public class BackendBus : EBus<BackendBus.IHandler, BackendBus.Traits>
{
    public enum Events
    {
        OnLoadComplete,
        OnStateChange
    }
    
    public interface IHandler
    {
        void OnStateChange(Backend.State oldSate, Backend.State newState);
    }

    public class Traits : EBusTraits
    {
        public static EBusAddressPolicy AddressPolicy;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
    }
}
