/*
 * Caps the application's frame rate at 60 when this object wakes.
 */
using UnityEngine;

public class ApplicationBootstrap : MonoBehaviour
{
	// life-cycle methods
	
	void Awake()
	{
		Application.targetFrameRate = 60;
	}	
}
