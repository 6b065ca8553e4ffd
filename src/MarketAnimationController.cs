/*
 * Coordinates the market screens and the menu buttons that open them, using static state shared by
 * every caller. Open marks the state Opened and hides the other buttons' animators. After
 * initialDelay it plays the chosen button's "Open", then loads the market scene once the button's
 * longest clip has elapsed; the scene's instance of this component supplies the Animator.
 * LateUpdate turns the animator's "Shown" and "Hidden" states into MarketState and fires a
 * one-shot callback. Close hides the market, unloads its scene and restores the other buttons;
 * OnDisable returns the state to Closed so Open can run again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class MarketAnimationController : MonoBehaviour
{
    public enum MarketState
    {
        Opened,
        Closed,
        Shown,
        Hidden
    }

    public enum MarketType
    {
        None,
        Diamonds,
        Deck,
        Settings
    }

    // Display market animation.
    private static Animator s_Animator;
    /// <summary>
    /// Holds one pending callback. A new Show, Hide or Close overwrites an earlier one that hasn't
    /// fired yet.
    /// </summary>
    private static Action s_OnAnimationComplete;

    private static MarketType s_MarketType = MarketType.None;
    private static MarketState s_MarketState = MarketState.Closed;

    /// <summary>
    /// Filled by the write-only button properties below. Open loads the chosen scene only inside
    /// its loop over this map, so a type with no registered button opens nothing.
    /// </summary>
    private static readonly Dictionary<MarketType, Button> s_MarketButtonMap = new Dictionary<MarketType, Button>();

    public static MarketType CurrentMarketType
    {
        get { return s_MarketType; }
    }
    public static MarketState CurrentMarketState
    {
        get { return s_MarketState; }
    }

    public static Button diamondsMarketButton
    {
        set { s_MarketButtonMap[MarketType.Diamonds] = value; }
    }
    public static Button decksMarketButton
    {
        set { s_MarketButtonMap[MarketType.Deck] = value; }
    }
    public static Button settingsButton
    {
        set { s_MarketButtonMap[MarketType.Settings] = value; }
    }

    private void OnEnable()
    {
        s_Animator = GetComponent<Animator>();
        // The state stays Opened until the animator reaches Shown or Hidden, since LateUpdate
        // writes only those two.
        s_MarketState = MarketState.Opened;
    }
    private void OnDisable()
    {
        s_Animator = null;
        s_MarketState = MarketState.Closed;
    }
    private void LateUpdate()
    {
        // Any other animator state means an animation is still running, so neither the state nor
        // the callback changes.
        var currentState = s_Animator.GetCurrentAnimatorStateInfo(0);
        if (currentState.IsName("Shown"))
        {
            s_MarketState = MarketState.Shown;
        }
        else if (currentState.IsName("Hidden"))
        {
            s_MarketState = MarketState.Hidden;
        }
        else
        {
            return;
        }

        if (s_OnAnimationComplete == null)
        {
            return;
        }
        // The callback is cleared after running, so it fires once even though LateUpdate keeps
        // matching Shown or Hidden every frame.
        s_OnAnimationComplete();
        s_OnAnimationComplete = null;
    }

    public static void Show(Action onShowAnimationComplete = null)
    {
        s_OnAnimationComplete = onShowAnimationComplete;
        s_Animator.SetTrigger("Show");

        var currentMarketAnimatorButton = GetButtonByMarketType(s_MarketType).GetComponent<Animator>();
        if (currentMarketAnimatorButton)
        {
            currentMarketAnimatorButton.SetTrigger("Show");
        }
    }
    public static void Hide(Action onHideAnimationComplete = null)
    {
        InternalHide(onHideAnimationComplete, isClosing: false);
    }
    static void InternalHide(Action onHideAnimationComplete, bool isClosing)
    {
        s_OnAnimationComplete = onHideAnimationComplete;
        s_Animator.SetTrigger("Hide");

        // When closing, Close's callback sets the button triggers itself, so they are skipped
        // here.
        if (!isClosing)
        {
            var currentMarketAnimatorButton = GetButtonByMarketType(s_MarketType).GetComponent<Animator>();
            if (currentMarketAnimatorButton)
            {
                currentMarketAnimatorButton.SetTrigger("Hide");
            }
        }
    }

    public static void Open(MarketType marketType, float initialDelay = 0.25f)
    {
        // Opening is allowed only from Closed, that is, after the previous market's component has
        // been disabled. Right after Open the state is Opened, and after the show animation it is
        // Shown.
        if (s_MarketState != MarketState.Closed)
        {
            Debug.LogError("Market is already opened!");
            return;
        }

        s_MarketType = marketType;

        // Hide all markets except the one selected.
        s_MarketState = MarketState.Opened;
        foreach (var entry in s_MarketButtonMap)
        {
            var currentButton = GetButtonByMarketType(entry.Key);
            var buttonAnimator = currentButton.GetComponent<Animator>();
            if (entry.Key == s_MarketType)
            {
                if (buttonAnimator == null)
                {
                    // A button without an Animator has no open animation to wait for, so the scene
                    // loads at once.
                    SceneManager.LoadScene(GetSceneNameByMarketType(marketType), LoadSceneMode.Additive);
                    continue;
                }

                // The wait is the longest clip in the button's controller, not necessarily the
                // "Open" clip. For example, clips of 0.2s and 0.5s give 0.5s between the trigger
                // and the scene load.
                float clipDuration = 0.0f;
                for (int i = 0; i < buttonAnimator.runtimeAnimatorController.animationClips.Length; ++i)
                {
                    if (clipDuration < buttonAnimator.runtimeAnimatorController.animationClips[i].length)
                    {
                        clipDuration = buttonAnimator.runtimeAnimatorController.animationClips[i].length;
                    }
                }

                var timerHandler = new TimerHandler();
                TimerManager.SetTimer(timerHandler, () =>
                    {
                        buttonAnimator.SetTrigger("Open");

                        // The market animation will trigger only by code hence the initial delay and the load additive.
                        var loadDelaytimerHandler = new TimerHandler();
                        TimerManager.SetTimer(loadDelaytimerHandler, () => {
                            SceneManager.LoadScene(GetSceneNameByMarketType(marketType), LoadSceneMode.Additive);
                        }, clipDuration);
                    }, initialDelay);
            }
            else
            {
                if (buttonAnimator)
                {
                    buttonAnimator.SetTrigger("Hide");
                }
            }
        }
    }
    public static void Close(MarketType marketType, float initialDelay = 0f, bool playHideAnimation = true)
    {
        // With the hide animation, the market hides after initialDelay. Only when the animator
        // reaches Hidden does the scene unload, the closed market's button get "Close" and the
        // others get "Show". Without it, the scene unloads at once and no button animations play.
        if (playHideAnimation)
        {
            var timerHandler = new TimerHandler();
            TimerManager.SetTimer(timerHandler, () => 
            {
                InternalHide(() =>
                {
                    // Unload the selected scene so it does not unregisters itself. 
                    foreach (var entry in s_MarketButtonMap)
                    {
                        var currentMarketButton = GetButtonByMarketType(entry.Key);
                        var buttonAnimator = currentMarketButton.GetComponent<Animator>();
                        if (entry.Key == marketType)
                        {
                            if (buttonAnimator)
                            {
                                buttonAnimator.SetTrigger("Close");
                            }
                            SceneManager.UnloadSceneAsync(GetSceneNameByMarketType(marketType));
                            // MarketState is left alone here. It returns to Closed through
                            // OnDisable when the unloaded scene's component is disabled.
                            s_MarketType = MarketType.None;
                        }
                        else
                        {
                            if (buttonAnimator)
                            {
                                buttonAnimator.SetTrigger("Show");
                            }
                        }
                    }
                }, isClosing: true);
            }, initialDelay);
        }
        else
        {
            SceneManager.UnloadSceneAsync(GetSceneNameByMarketType(marketType));
            s_MarketType = MarketType.None;
        }
    }

    public static bool IsOpened()
    {
        return s_MarketState == MarketState.Opened;
    }
    public static bool IsClosed()
    {
        return s_MarketState == MarketState.Closed;
    }
    public static bool IsShown()
    {
        return s_MarketState == MarketState.Shown;
    }
    public static bool IsHidden()
    {
        return s_MarketState == MarketState.Hidden;
    }

    private static string GetSceneNameByMarketType(MarketType marketType)
    {
        switch (marketType)
        {
            case MarketType.Diamonds:
                return "BuyDiamonds-2.0";
            case MarketType.Deck:
                return "BuyDecks-2.0";
            case MarketType.Settings:
                return "Settings-2.0";
            default:
                Debug.LogError("Invalid MarketType: " + marketType);
                // Returns null for None or any unlisted type. Callers pass the result straight to
                // scene loading.
                return null;
        }
    }
    private static Button GetButtonByMarketType(MarketType marketType)
    {
        Button buttonForMarket;
        // A missing entry logs an error and yields null.
        if (!s_MarketButtonMap.TryGetValue(marketType, out buttonForMarket))
        {
            Debug.LogError("Button to [" + marketType + "] not found!");
        }
        return buttonForMarket;
    }
}
