/*
 * Base class for the service components that Backend attaches to its object.
 */
using UnityEngine;

public abstract class BackendServiceComponent : MonoBehaviour
{
    public abstract void Initialize();
    public abstract void CleanUp();
}
