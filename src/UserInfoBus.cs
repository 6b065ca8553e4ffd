/*
 * Event bus for changes to the player's info. It has one event for each field (account id, name,
 * photo, diamonds, decks) plus a general OnInfoChange.
 */
using UnityEngine;

public class UserInfoBus : EBus<UserInfoBus.IHandler, UserInfoBus.Traits>
{
    public enum Events
    {
        OnAccountIdChange,
        OnNameChange,
        OnPhotoChange,
        OnNumDiamondsChange,
        OnDecksChange,
        OnInfoChange
    }
    
    public interface IHandler
    {
        void OnAccountIdChange();
        void OnNameChange();
        void OnPhotoChange();
        void OnNumDiamondsChange();
        void OnDecksChange();
        void OnInfoChange();
    }

    public class Traits : EBusTraits
    {
        public static EBusAddressPolicy AddressPolicy;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
    }
}
