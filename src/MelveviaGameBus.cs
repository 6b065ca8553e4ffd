/*
 * Declares scoring notifications for multiple handlers, each carrying the points of a single score
 * or a bonus.
 */
using UnityEngine;

public class MelveviaGameBus : EBus<MelveviaGameBus.IHandler, MelveviaGameBus.Traits>
{
	public class Traits : EBusTraits
	{
		public static EBusHandlerPolicy HandlerPolicy = EBusHandlerPolicy.Multiple;
		public static EBusAddressPolicy AddressPolicy;
	}

	public enum Events
	{
		OnSingleScore,
		OnBonusScore
	}

	public interface IHandler
	{
		void OnSingleScore(int points);
		void OnBonusScore(int points);
	}	
}
