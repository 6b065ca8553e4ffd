/*
 * Base for camera effects: PlayEffect refuses to start while isPlaying is true, so subclasses must
 * set isPlaying inside OnPlayEffect.
 */
using UnityEngine;

namespace CameraEffects
{
	[RequireComponent(typeof(Camera))]
	public abstract class CameraEffectsBase : MonoBehaviour
	{
		public bool isPlaying { get; protected set; }

		public bool PlayEffect()
		{
			if (isPlaying)
				return false;
			
			OnPlayEffect();
			return true;
		}

		protected abstract void OnPlayEffect();
	}
}
