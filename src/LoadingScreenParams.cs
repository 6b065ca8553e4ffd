using System;

/// <summary>
/// Plain data for LoadingScreen: the level to load, the check that says its data is ready (null
/// means ready at once) and the payload the level reads once it is loaded.
/// </summary>
public class LoadingScreenParams
{
    public string levelToLoad;
    public Func<bool> isLoadingDone;
    public ScenePayload payload;
}
