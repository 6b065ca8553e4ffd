// Stand-in for the GameSparks SDK's GameSparksUnity component: starting it brings the in-process
// service up on a later frame (GS.Available, then GS.GameSparksAvailable); destroying it takes it down.
using GameSparks.Core;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
    // Start, not OnEnable: BackendInitializer declares its own OnEnable.
    void Start()
    {
        Engine.Later(() =>
        {
            GS.Available = true;
            if (GS.GameSparksAvailable != null) GS.GameSparksAvailable(true);
        });
    }

    void OnDestroy()
    {
        GS.Available = false;
    }
}
