/*
 * Declares game-state notifications for multiple handlers: boost selection with the chosen Boost,
 * hint cards shown or hidden, undo enabled, performed or disabled, and a card placed.
 */
using UnityEngine;

public class MelveviaStateBus : EBus<MelveviaStateBus.IHandler, MelveviaStateBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		OnBoostSelected,
		OnShowHintCards,
		OnHideHintCards,
		OnUndoEnabled,
		OnUndo,
		OnUndoDisabled,
		OnCardPlaced
	}

	public interface IHandler
	{
		void OnBoostSelected(Boost selectedBoost);
		void OnShowHintCards();
		void OnHideHintCards();
		void OnUndoEnabled();
		void OnUndo();
		void OnUndoDisabled();
		void OnCardPlaced();
	}	
}
