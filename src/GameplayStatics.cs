/*
 * Keeps one global GameMode: SetGameMode keeps the first and logs an error for later ones, and
 * GetGameMode<T> returns it only when its exact type is T, not a subclass.
 */
using UnityEngine;

public class GameplayStatics
{
    private static GameMode m_GameMode;

	public static GameMode GetGameMode()
	{
		return m_GameMode;
	}  

	public static T GetGameMode<T>() where T : GameMode
	{
		if( m_GameMode != null && m_GameMode.GetType() == typeof( T ) )
		{
			return m_GameMode as T;
		}
		return null;
	}  

	public static void SetGameMode( GameMode gameMode )
	{
		if( m_GameMode == null )
		{
			m_GameMode = gameMode;
		}
		else
		{
			Debug.LogError( "GameMode already exists!" );
		}
	}

	public static void ClearGameMode()
	{
		m_GameMode = null;
	}
}
