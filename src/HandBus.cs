/*
 * Declares hand notifications for multiple handlers: setup with two card counts, a card sent back,
 * draw start and finish, and undo.
 */
using UnityEngine;

public class HandBus : EBus<HandBus.IHandler, HandBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		OnHandSetup,
		OnCardBack,
		OnCardDrawStarted,
		OnCardDrawFinished,
		OnHandUndo
	}

	public interface IHandler
	{
		void OnHandSetup(int cardsOnHand, int cardsCount);
		void OnCardBack(Card card);
		void OnCardDrawStarted(Card card);
		void OnCardDrawFinished(Card card);
		void OnHandUndo();
	}	
}
