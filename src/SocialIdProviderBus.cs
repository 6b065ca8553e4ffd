using UnityEngine;

/// <summary>
/// Social ID provider bus interface must be 
/// implemented in all social Id providers (Facebook, Google, etc...). 
/// The purpose of this interface is to (1) abstract the
/// actual social network (eg. Facebook, Google, etc), and (2)
/// forward social notifications to the UserInfoService.
/// </summary>
public class SocialIdProviderBus : EBus<SocialIdProviderBus.IHandler, SocialIdProviderBus.Traits>
{
    public enum Events
    {
        OnLogin,
        OnLogout
    }

    /// <summary>
    /// Notifications a provider raises toward every listener after a login or logout completes.
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// Notifies all handlers that the login was successful.
        /// </summary>
        void OnLogin ();

        /// <summary>
        /// Notifies all handlers that the logout was successful.
        /// </summary>
        void OnLogout ();
    }

    public class Traits : EBusTraits
    {
        /// <summary>
        /// Several listeners may connect at once, so every one of them receives each login and
        /// logout notice.
        /// </summary>
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
        public static EBusAddressPolicy AddressPolicy;
    }
}
