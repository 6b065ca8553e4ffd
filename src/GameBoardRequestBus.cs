/// <summary>
/// Declares the request bus that sets or clears a GameBoardRulesOverride on the game board. Its
/// traits set the address policy to Single.
/// </summary>
public class GameBoardRequestBus : EBus<GameBoardRequestBus.IHandler, GameBoardRequestBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static new EBusHandlerPolicy HandlerPolicy;
		public static EBusAddressPolicy AddressPolicy = EBusAddressPolicy.Single;
	}

	public enum Events
	{
		SetRulesOverride,
		ClearRulesOverride
	}

	public interface IHandler
	{
		void SetRulesOverride(GameBoardRulesOverride rulesOverride);
		void ClearRulesOverride();
	}	
}
