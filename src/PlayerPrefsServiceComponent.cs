/*
 * Initialize creates the PlayerPrefsDataset that PlayerPrefsService.IsServiceReady requires.
 */
using UnityEngine;
using GameSparks.Api.Requests;

public class PlayerPrefsServiceComponent : BackendServiceComponent
{
    public override void Initialize()
    {
        Backend.PlayerPrefsService.PlayerPrefsDataset = new PlayerPrefsDataset();
    }

    public override void CleanUp()
    {
    }
}
