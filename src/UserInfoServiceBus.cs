/*
 * Event bus raised by UserInfoService.LoadItems after each successful account load, once userInfo
 * is filled in and the service reports ready.
 */
using UnityEngine;

public class UserInfoServiceBus : EBus<UserInfoServiceBus.IHandler, UserInfoServiceBus.Traits>
{
    public enum Events
    {
        OnServiceReady
    }
    
    public interface IHandler
    {
        void OnServiceReady();
    }

    public class Traits : EBusTraits
    {
        public static EBusAddressPolicy AddressPolicy;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
    }
}
