/*
 * Declares requests to the hand, with the address policy set to Single. They lock or unlock a
 * card, or only its rotation, at a hand index, and fetch a hand position by index.
 * GetPositionByIndex is the only request that returns a value.
 */
using UnityEngine;

public class HandRequestBus : EBus<HandRequestBus.IHandler, HandRequestBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static new EBusHandlerPolicy HandlerPolicy;
		public static EBusAddressPolicy AddressPolicy = EBusAddressPolicy.Single;
	}

	public enum Events
	{
		LockCardRotationAtIndex,
		UnlockCardRotationAtIndex,
		LockCardAtIndex,
		UnlockCardAtIndex,
		GetPositionByIndex
	}
	
	public interface IHandler
	{
		void LockCardRotationAtIndex(int index);
		void UnlockCardRotationAtIndex(int index);
		void LockCardAtIndex(int index);
		void UnlockCardAtIndex(int index);
		Vector3 GetPositionByIndex(int index);
	}	
}
