/*
 * Event bus for in-app purchase outcomes. It passes the Unity IAP Product that succeeded or
 * failed, an error message on failure, and a readiness signal for the purchase service.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseServiceBus : EBus<PurchaseServiceBus.IHandler, PurchaseServiceBus.Traits>
{
    public enum Events
    {
        OnPurchaseSuccess,
        OnPurchaseFails,
        OnServiceReady
    }
    
    public interface IHandler
    {
        void OnPurchaseSuccess(Product product);

        void OnPurchaseFails(Product product, string errorMessage);
        
        void OnServiceReady();
    }

    public class Traits : EBusTraits
    {
        public static EBusAddressPolicy AddressPolicy;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
    }
}
