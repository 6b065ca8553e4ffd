public class AssetBundleManagerBus : EBus<AssetBundleManagerBus.IHandler, AssetBundleManagerBus.Traits>
{
	public class Traits : EBusTraits
	{
		/// <summary>
		/// Every service that loads from bundles (decks, deck prices) is told when the bundle manager
		/// is ready.
		/// </summary>
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		OnInitializeComplete
	}

	public interface IHandler
	{
		void OnInitializeComplete();
	}	
}
