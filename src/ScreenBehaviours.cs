/*
 * Keeps a static stack of open screens so that only the top one takes input. Each screen pushes
 * itself in Awake and blocks input on the screen below; on destroy it pops itself and unblocks the
 * new top. A screen destroyed while not on top is recorded as pending, and it is popped once it
 * reaches the top during a later Awake or OnDestroy of any screen. Each screen can also play its
 * own background music and fade it out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class ScreenBehaviours : MonoBehaviour
{
    /// <summary>
    /// Default number of seconds a block lasts before its timer unblocks input; the parameterless
    /// BlockInput uses it.
    /// </summary>
    public static float timeToExpireBlock = 2.0f;

    [Header("Screen Behaviours References")]
    [Tooltip("This is a reference to the UI element which will block the input events from all the remaining UI elements on the Screen. Usually, this can be accomplished by an invisible UI.Image.")]
    public Image inputBlocker;

    [Header("Sounds")]
    [SerializeField]
    private AudioClip m_backgroundMusic;
    private AudioSource m_backgroundAudioSource;

    private static readonly Stack<ScreenBehaviours> s_ScrenBehavioursStack = new Stack<ScreenBehaviours>();
    private static readonly List<ScreenBehaviours> s_PendingScreens = new List<ScreenBehaviours>();

    private readonly TimerHandler m_UnblockInput = new TimerHandler();

    /// <summary>
    /// Stack.Peek throws when the stack is empty, so this needs at least one live screen.
    /// </summary>
    public static ScreenBehaviours current
    {
        get { return s_ScrenBehavioursStack.Peek(); }
    }

    protected virtual void Awake()
    {
        ProcessPendingScreens();

        if (s_ScrenBehavioursStack.Count > 0)
        {
            s_ScrenBehavioursStack.Peek().BlockInput();
        }

        s_ScrenBehavioursStack.Push(this);
    }

    protected virtual void OnDestroy()
    {
        ProcessPendingScreens();
        // Out-of-order destruction: the entry stays in the stack until the screens above it are
        // gone.
        if (this != s_ScrenBehavioursStack.Peek())
        {
            s_PendingScreens.Add(this);
            return;
        }

        s_ScrenBehavioursStack.Pop();
        if (s_ScrenBehavioursStack.Count > 0)
        {
            s_ScrenBehavioursStack.Peek().UnblockInput();
        }
    }

    private void ProcessPendingScreens()
    {
        if (s_ScrenBehavioursStack.Count <= 0 || s_PendingScreens.Count <= 0)
        {
            return;
        }

        // Pops each pending screen that has reached the top. With A, B, C open and B destroyed
        // first, destroying C pops C, and B is popped by the next Awake or OnDestroy of any
        // screen.
        while (s_ScrenBehavioursStack.Count > 0 && s_PendingScreens.Contains(s_ScrenBehavioursStack.Peek()))
        {
            s_ScrenBehavioursStack.Pop();
        }
    }

    public void PlayBackgroundMusic(bool dontDestroyOnLoad = false)
    {
        if (m_backgroundMusic)
        {
            // The returned source is kept so that StopBackgroundMusic can fade it and destroy it.
            m_backgroundAudioSource = SoundManager.PlayMusic(m_backgroundMusic, true);

            if (dontDestroyOnLoad)
            {
                // Keeps the music object alive across scene loads.
                DontDestroyOnLoad(m_backgroundAudioSource.gameObject);
            }
        }
    }

    public void StopBackgroundMusic()
    {
        if (m_backgroundAudioSource)
        {
            const float destroyDelay = 1.0f;

            SoundFadeInEffect soundFadeInEffect = m_backgroundAudioSource.GetComponent<SoundFadeInEffect>();
            float currentDurationMultiplier = 0.0f;

            if (soundFadeInEffect)
            {
                // Starts the fade-out as far along as the earlier fade had left to go: 0.25 s done
                // of a 1 s fade gives 0.75, so the new fade begins at 0.75 s of its 1 s run.
                currentDurationMultiplier = 1.0f - soundFadeInEffect.m_CurrentDuration / soundFadeInEffect.m_TotalDuration;
                Destroy(soundFadeInEffect);
            }

            SoundFadeInEffect fadeIn = m_backgroundAudioSource.gameObject.AddComponent<SoundFadeInEffect>();
            // Linear curve from volume 1 at time 0 down to 0 at time 1, the same span as
            // destroyDelay.
            fadeIn.m_SoundVolumeCurve = AnimationCurve.Linear(0, 1, 1, 0);
            fadeIn.m_CurrentDuration = currentDurationMultiplier * destroyDelay;
            fadeIn.m_TotalDuration = destroyDelay;

            // The source fading out now is destroyed, not one started again meanwhile.
            GameObject backgroundMusic = m_backgroundAudioSource.gameObject;
            TimerHandler timerHandler = new TimerHandler();
            TimerManager.SetTimer(timerHandler, () => { DestroyObject(backgroundMusic); }, destroyDelay);
        }
    }

    public void BlockInput()
    {
        BlockInput(timeToExpireBlock);
    }

    public void BlockInput(float timeToUnblock)
    {
        inputBlocker.raycastTarget = true;
        inputBlocker.gameObject.SetActive(true);

        float previousRemainingTime = 0.0f;
        
        if (m_UnblockInput.IsValid())
        {
            previousRemainingTime = TimerManager.RemainingTime(m_UnblockInput);
        }

        TimerManager.ClearTimer(m_UnblockInput);
        // Never shortens an existing block: 1.5 s left and a 2 s request gives 2 s, while 3 s left
        // and a 2 s request keeps 3 s.
        TimerManager.SetTimer(m_UnblockInput, UnblockInput, Mathf.Max(previousRemainingTime, timeToUnblock));
    }

    public void UnblockInput()
    {
        // Unity's object check makes this do nothing when the blocker is unassigned or already
        // destroyed.
        if (inputBlocker)
        {
            inputBlocker.raycastTarget = false;
            inputBlocker.gameObject.SetActive(false);
        }
    }
}
