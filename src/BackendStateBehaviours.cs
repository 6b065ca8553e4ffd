/*
 * Mirrors the backend's state in a UI animator and lets a button retry authentication. On enable
 * it subscribes to BackendBus and replays Backend.CurrentState at once, so the animator matches
 * even if the state changed while disabled. Later changes arrive through OnStateChange. The button
 * can only be clicked while the animator's base layer is in its "Retry" state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackendStateBehaviours : MonoBehaviour, BackendBus.IHandler
{
    public Button backgroundButton;
    public Animator mainAnimator;

    void Awake()
    {
        backgroundButton.onClick.AddListener(Retry);
        // Update recomputes this every frame, so this value only covers the frames before the
        // first Update.
        backgroundButton.interactable = false;
    }
    void OnEnable()
    {
        BackendBus.Connect(this);
        HandleBackendStateChange(Backend.CurrentState);
    }
    void OnDisable()
    {
        BackendBus.Disconnect(this);
    }
    void Update()
    {
        backgroundButton.interactable = mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Retry");
    }

    public void OnAccountIdChange() { }
    public void OnLoadComplete() { }
    public void OnLoadFromCacheComplete() { }
    public void OnSyncComplete() { }
    public void OnSyncFromCacheComplete() { }

    public void OnStateChange (Backend.State oldSate, Backend.State newState) 
    {
        HandleBackendStateChange(newState);
    }
    public void HandleBackendStateChange(Backend.State newState)
    {
        Debug.Log("[BackendStateBehaviours] New state: " + newState);

        switch (newState)
        {
            case Backend.State.None:
            case Backend.State.Initializing:
                break;

            case Backend.State.Loading:
            case Backend.State.Ready:
            case Backend.State.Error:
            case Backend.State.Disconnected:
                // The enum name is the trigger name: State.Error sets the trigger "Error", so the
                // animator controller needs a trigger for each of these four states.
                mainAnimator.SetTrigger(newState.ToString());
                break;

            default:
                Debug.LogError("Unknown state: " + newState);
                break;
        }
    }
    
    static void Retry () 
    {
        Backend.Authenticate();
    }
}
