/// <summary>
/// Event bus that broadcasts deck load results with the deck id and name; the Multiple handler
/// policy lets several listeners connect at once.
/// </summary>
public class DeckManagerBus : EBus<DeckManagerBus.IHandler, DeckManagerBus.Traits>
{
	public enum Events
	{
			OnDeckLoadComplete,
			OnDeckLoadFails,
	}

	public class Traits : EBusTraits
	{
		public static EBusAddressPolicy AddressPolicy;
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
	}

	public interface IHandler
	{
			void OnDeckLoadComplete(int deckId, string deckName);
			void OnDeckLoadFails(int deckId, string deckName);
	}
}
