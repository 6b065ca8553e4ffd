/*
 * Request bus for showing banner messages; the Single address and handler policies give it one
 * handler, which Messages registers while enabled.
 */
using System;

public class MessagesRequestBus : EBus<MessagesRequestBus.IHandler, MessagesRequestBus.Traits>
{
	public enum Events
	{
		ShowMessage,
	}

	public class Traits : EBusTraits
	{
        public static EBusAddressPolicy AddressPolicy = EBusAddressPolicy.Single;
        public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Single;
    }

    public interface IHandler
    {
        void ShowMessage(Messages.MessageType messageType, Action onMessageComplete);
    }

}
