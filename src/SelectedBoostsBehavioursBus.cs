/*
 * Declares the event bus that carries boost selection and removal from the slot component to the
 * picker. It holds the handler interface and traits that set both the address policy and the
 * handler policy to Multiple.
 */
using UnityEngine;

public class SelectedBoostsBehavioursBus : EBus<SelectedBoostsBehavioursBus.IHandler, SelectedBoostsBehavioursBus.Traits>
{
    public enum Events
    {
        OnBoostSelected,
        OnBoostUnselected
    }

    public interface IHandler
    {
        void OnBoostSelected(BoostType boostType);
        void OnBoostUnselected(BoostType boostType);
    }

    public class Traits : EBusTraits
    {
        public static EBusAddressPolicy AddressPolicy = EBusAddressPolicy.Multiple;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
    }
}
