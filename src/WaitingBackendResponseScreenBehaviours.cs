using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Overlay shown while waiting on the backend; the open and close callbacks run when their
/// animations end.
/// </summary>
public class WaitingBackendResponseScreenBehaviours : ScreenBehaviours
{
    [Header("Waiting Backend Response References")]
    public Animator mainAnimator;

    /// <summary>
    /// These timers are static, so an overlay opened again replaces the pending callback rather
    /// than adding another.
    /// </summary>
    private static readonly TimerHandler s_OpenRequestTimerHandler = new TimerHandler();
    private static readonly TimerHandler s_CloseRequestTimerHandler = new TimerHandler();

    private static WaitingBackendResponseScreenBehaviours s_Instance;
    private static Action s_OnOpenAction;

    protected override void Awake()
    {
        base.Awake();

        s_Instance = this;
        s_Instance.mainAnimator.SetTrigger("Open");
        // The state does not change until the animator runs, so the length is the Open clip's.
        float animationLength = s_Instance.mainAnimator.runtimeAnimatorController.animationClips.First(clip => clip.name == "Open").length;

        // Using timers instead of a StateMachineBehaviour for callbacks because 
        // a behaviour is a longer and more complex solution and, most importantly, 
        // to keep all this logic on the MonoBehaviour.
        TimerManager.ClearTimer(s_OpenRequestTimerHandler);
        TimerManager.SetTimer(s_OpenRequestTimerHandler, delegate
        {
            if (s_OnOpenAction != null)
            {
                s_OnOpenAction();
            }

            // Cleared after running so a later Awake without Open does not run it again.
            s_OnOpenAction = null;
        }, animationLength);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        s_Instance = null;
    }

    public static void Open(Action onOpenAction)
    {
        // A second Open before the first overlay has woken replaces the first action.
        s_OnOpenAction = onOpenAction;
        SceneManager.LoadScene("WaitingBackendResponse", LoadSceneMode.Additive);
    }

    public static void RequestClose(Action onCloseAction)
    {
        if (s_Instance)
        {
            s_Instance.mainAnimator.SetTrigger("Close");
            float animationLength = s_Instance.mainAnimator.runtimeAnimatorController.animationClips.First(clip => clip.name == "Close").length;

            // Using timers instead of a StateMachineBehaviour for callbacks because 
            // a behaviour is a longer and more complex solution and, most importantly, 
            // to keep all this logic on the MonoBehaviour.
            TimerManager.ClearTimer(s_CloseRequestTimerHandler);
            TimerManager.SetTimer(s_CloseRequestTimerHandler, delegate
            {
                if (onCloseAction != null)
                {
                    onCloseAction();
                }

                SceneManager.UnloadSceneAsync("WaitingBackendResponse");
            }, animationLength);
        }
        else if (onCloseAction != null)
        {
            onCloseAction();
        }
    }
}
