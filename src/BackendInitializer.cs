/*
 * Starts the backend as soon as GameSparks is available and then loads the Splash scene; this
 * object survives scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GameSparks.Core;

public class BackendInitializer : GameSparksUnity
{
    protected void OnEnable()
    {
        DontDestroyOnLoad(gameObject);
        if (GS.Available)
        {
            Init();
        }
        else
        {
            GS.GameSparksAvailable = delegate(bool available)
            {
                Init();
            };
        }
    }

    void Init()
    {
    	// Cleared first so a later availability callback does not run Backend.Init and the scene
    	// load again.
    	GS.GameSparksAvailable = null;
        Backend.Init();
        SceneManager.LoadScene("Splash");
    }
}
