/*
 * Declares a notification, open to multiple handlers, that a message of a given
 * Messages.MessageType has finished showing.
 */
using UnityEngine;

public class MessagesBus : EBus<MessagesBus.IHandler, MessagesBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		OnMessageShowComplete
	}

	public interface IHandler
	{
		void OnMessageShowComplete(Messages.MessageType messageType);
	}	
}
