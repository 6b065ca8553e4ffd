/*
 * Declares show and hide broadcasts for multiple handlers. Each carries the instance IDs of
 * elements that must ignore it.
 */
using UnityEngine;

public class UIBehavioursBus : EBus<UIBehavioursBus.IHandler, UIBehavioursBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		OnShowElements,
		OnHideElements
	}

	public interface IHandler
	{
		void OnShowElements(int[] exceptions);
		void OnHideElements(int[] exceptions);
	}	
}
