/*
 * Shakes the camera's local position with Perlin noise for a set duration, then returns it to
 * where it started. HardShake and SoftShake choose which strength field is used, and PlayEffect
 * starts a coroutine. isPlaying stays true until that coroutine ends, so requests made during a
 * shake are dropped.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CameraEffects
{
	[RequireComponent(typeof(Camera))]
	public class ShakeCameraEffect : CameraEffectsBase
	{
		public enum ShakeType
		{
			Hard,
			Soft
		};

		[Header("Shake Effect Settings")]
		[Tooltip("The type of the effect to be played. Each type will use the following properties differently.")]
		public ShakeType shakeType;
		[Tooltip("How long the camera has to shake (in seconds).")]
		public float shakeDuration = 0.5f;
		[Tooltip("The shake's speed.")]
		public float shakeSpeed = 5f;
		[Range(0, 10)]
		[Tooltip("How hard the camera has to shake.")]
		public float shakeHardness = 1;
		[Range(0, 10)]
		[Tooltip("How soft the camera has to shake.")]
		public float shakeSoftness = 0.6f;
		[Tooltip("This curve will be multiplied by the 'Shade Hardness' or 'Soft Hardness' property (depending on the 'Shake Type' property).")]
		public AnimationCurve shakeCurve = AnimationCurve.Linear(0f,1f,1f,1f);
		[Tooltip("Seeds used to compute the random noise.")]
		public float[] shakeRandomSeeds = new[] {1.0f, 1.5f, 2.5f};

		/// <summary>
		/// The type is written even when PlayEffect refuses because a shake is running; the running
		/// coroutine keeps the strength it read when it started.
		/// </summary>
		public void HardShake()
		{
			shakeType = ShakeType.Hard;
			PlayEffect();
		}

		public void SoftShake()
		{
			shakeType = ShakeType.Soft;
			PlayEffect();
		}

		protected override void OnPlayEffect ()
		{
			isPlaying = true;
			StartCoroutine(ShakeCoroutine());
		}

		private IEnumerator ShakeCoroutine()
		{			
			ScreenBehaviours.current.BlockInput(shakeDuration);

			float elapsed = 0f;
			Vector3 position = this.transform.localPosition;
			Vector3 deltaPosition = Vector3.zero;

			float strength = shakeType == ShakeType.Soft ? shakeSoftness : shakeHardness;

			float randomStart = 0;
			if (shakeRandomSeeds.Length > 0)
			{
				// Starting the noise at a randomly picked seed makes successive shakes sample
				// different stretches of the noise.
				randomStart = shakeRandomSeeds[UnityEngine.Random.Range(0, shakeRandomSeeds.Length)];
			}

			while(elapsed < shakeDuration)
			{
				// Update the timer
				elapsed += Time.deltaTime;
				float percentComplete = elapsed / shakeDuration;

				// Get the damper friction value from the curve
				float damper = shakeCurve.Evaluate(percentComplete);

				// Perlin noise
				float perlimCoef = randomStart + (elapsed * shakeSpeed);
				// PerlinNoise gives roughly 0..1, remapped here to -1..1; for example 0.75 with
				// strength 1 and damper 1 gives an offset of 0.5.
				float xNoise = Mathf.PerlinNoise(perlimCoef, 0) * 2 - 1;
				float yNoise = Mathf.PerlinNoise(0, perlimCoef)  * 2 - 1;

				deltaPosition.x = xNoise * strength * damper;
				deltaPosition.y = yNoise * strength * damper;

				// Update the camera transform position
				this.transform.localPosition = position + deltaPosition;

				yield return null;
			}

			// The camera goes back to where the shake began, whatever offset the curve left.
			this.transform.localPosition = position;
			isPlaying = false;
		}
	}
}
