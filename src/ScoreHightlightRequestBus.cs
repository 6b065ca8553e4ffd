public class ScoreHightlightRequestBus : EBus<ScoreHightlightRequestBus.IHandler, ScoreHightlightRequestBus.Traits>
{
	public class Traits : EBusTraits
	{
		/// <summary>
		/// Every highlight of a scoring path is connected at once, and one request clears them all.
		/// </summary>
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		DestroyHighlight
	}

	public interface IHandler
	{
		void DestroyHighlight();
	}	
}
