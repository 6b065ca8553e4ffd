using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Goes to a level through the loading scene: LoadNewLevel opens that scene, whose LoadingScreen
/// waits until the params say loading is done and then loads levelToLoad. The params stay set, so
/// the loaded level can read its payload.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    const string loadingLevel = "Loading";

    public static LoadingScreenParams LoadingScreenParams { get; set; }

    private bool m_LevelRequested;

    public static void LoadNewLevel()
    {
        SceneManager.LoadScene(loadingLevel, LoadSceneMode.Single);
    }

    void Update()
    {
        // The level is requested once; the scene change takes effect on a later frame.
        if (m_LevelRequested)
            return;

        Func<bool> isLoadingDone = LoadingScreenParams.isLoadingDone;
        if (isLoadingDone == null || isLoadingDone())
        {
            m_LevelRequested = true;
            Debug.Log("=== FROM " + loadingLevel + " TO ==>> " + LoadingScreenParams.levelToLoad);
            SceneManager.LoadScene(LoadingScreenParams.levelToLoad, LoadSceneMode.Single);
        }
    }
}
