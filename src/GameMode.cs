using UnityEngine;

public class GameMode : MonoBehaviour
{
	/// <summary>
	/// Registers itself as the single game mode; a second mode while one exists is logged and not
	/// registered.
	/// </summary>
	protected void Awake()
	{
		GameplayStatics.SetGameMode( this );
	}

	protected void OnDestroy()
	{
		// Clears the registry only if this instance is the registered mode.
		if (GameplayStatics.GetGameMode() == this)
		{
			GameplayStatics.ClearGameMode();
		}
	}
}
