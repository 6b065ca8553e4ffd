/*
 * Base type for data handed to a scene.
 */
using UnityEngine;

public class ScenePayload
{
    // Methods

    public static T Cast<T>(ScenePayload payload) where T : ScenePayload
    {
        if (payload == null)
        {
            Debug.LogError("[ScenePayload] Error: Failed to cast payload: payload is null");
            return null;
        }

        if (payload is T)
        {
            return payload as T;
        }
        
        Debug.LogError("[ScenePayload] Error: Failed to cast payload: payload has wrong type");
        return null;
    }
}
