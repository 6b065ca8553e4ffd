using UnityEngine;

/// <summary>
/// Social ID provider request bus interface must be 
/// implemented in all social Id providers (Facebook, Google, etc...). 
/// The purpose of this interface is to abstract the
/// actual social network (eg. Facebook, Google, etc).
/// </summary>
public class SocialIdProviderRequestBus : EBus<SocialIdProviderRequestBus.IHandler, SocialIdProviderRequestBus.Traits>
{
    public enum Events
    {
        LoadUserInfo,
        IsSocialIdProviderLoggedIn,
        GetAccessToken
    }

    /// <summary>
    /// Requests sent to the active social provider, which answers synchronously with login state
    /// and access token.
    /// </summary>
    public interface IHandler
    {
        void LoadUserInfo ();
        bool IsSocialIdProviderLoggedIn ();
        string GetAccessToken ();
    }

    public class Traits : EBusTraits
    {
        /// <summary>
        /// Requests are addressed by id, so each provider is reached through its own address rather
        /// than all at once.
        /// </summary>
        public static EBusAddressPolicy AddressPolicy = EBusAddressPolicy.Multiple;
        public static EBusHandlerPolicy HandlerPolicy;
    }
}
