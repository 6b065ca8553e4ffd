/*
 * Declares the card event bus. Handlers receive the card whose drag or click ended, and the traits
 * allow multiple handlers.
 */
using UnityEngine;

public class CardEventBus : EBus<CardEventBus.IHandler, CardEventBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		OnCardDragEnded,
		OnCardClickEnded
	}

	public interface IHandler
	{
		void OnCardDragEnded(Card card);
		void OnCardClickEnded(Card card);
	}	
}
