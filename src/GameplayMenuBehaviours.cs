/*
 * Runs the in-game menu. The menu button swaps a score panel and a menu panel using animator
 * triggers and timers. The menu offers a screenshot share and an exit guarded by a confirmation
 * canvas. Other code can close the menu through the request bus declared at the end. A flag
 * refuses new toggles until the current one finishes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameplayMenuBehaviours : MonoBehaviour, GameplayMenuBehavioursRequestBus.IHandler
{
    [SerializeField]
    private Button menuButton;
    [SerializeField]
    private Animator m_MenuAnimator;

    [SerializeField]
    private GameObject score;
    [SerializeField]
    private GameObject menu;

    [Header("Menu Items")]
    [SerializeField]
    private Button shareButton;
    [SerializeField]
    private Button exitButton;

    [Header("Share Screenshot References")]
    [SerializeField]
    private Canvas shareScreenshotCanvas;
    [SerializeField]
    private ShareScreenCanvasBehaviours ShareScreenCanvasBehaviours;

    [Header("Exit Gameplay References")]
    [SerializeField]
    private Canvas exitGameplayCanvas;
    [Tooltip("Reference to the button to confirm exit.")]
    [SerializeField]
    private Button exitGameplayConfirmButton;
    [Tooltip("Reference to the button to cancel exit.")]
    [SerializeField]
    private Button exitCameplayCancelButton;

    /// <summary>
    /// Set at the start of a toggle and cleared when its 1.0 s timer fires.
    /// </summary>
    private bool m_PlayingAnimation;

    readonly TimerHandler m_MenuButtonAnimationHandler = new TimerHandler();

    void Awake()
    {
        menuButton.onClick.AddListener(ToggleMenus);

        score.SetActive(true);
        menu.SetActive(false);

        shareButton.onClick.AddListener(ShareMenuClicked);
        exitButton.onClick.AddListener(ExitMenuClicked);

        exitGameplayCanvas.gameObject.SetActive(false);
        exitGameplayConfirmButton.onClick.AddListener(ExitGameplayConfirmClicked);
        exitCameplayCancelButton.onClick.AddListener(ExitGameplayCancelClicked);

        GameplayMenuBehavioursRequestBus.Connect(this);
    }

    void OnDestroy()
    {
        GameplayMenuBehavioursRequestBus.Disconnect(this);
    }

    void ToggleMenus()
    {
        ToggleMenusWithCompletition(null);
    }

    /// <summary>
    /// Timeline: the trigger fires at once, the panels swap after 0.5 s, and after 1.0 s the
    /// callback gets true and the flag is cleared. A call inside that window gets false at once and
    /// changes nothing. The callback runs before the flag is cleared, so a toggle it starts is
    /// refused.
    /// </summary>
    void ToggleMenusWithCompletition(Action<bool> onAnimationComplete)
    {
        if (onAnimationComplete == null)
        {
            onAnimationComplete = (succeeded) => { };
        }

        if (m_PlayingAnimation)
        {
            onAnimationComplete(false);
            return;
        }

        SoundManager.Click();

        m_PlayingAnimation = true;

        // The direction follows the active panel: a visible score panel means the menu is opened,
        // otherwise the score returns.
        if (score.activeSelf)
        {
			m_MenuAnimator.SetTrigger("ShowMenu");

            TimerManager.SetTimer(m_MenuButtonAnimationHandler, () =>
            {
                score.SetActive(false);
                menu.SetActive(true);
            }, 0.5f);
        }
        else
        {
			m_MenuAnimator.SetTrigger("ShowScore");

            TimerManager.SetTimer(m_MenuButtonAnimationHandler, () =>
            {
                score.SetActive(true);
                menu.SetActive(false);
            }, 0.5f);
        }

        TimerManager.SetTimer(new TimerHandler(), () =>
        {
            onAnimationComplete(true);
            OnShowAnimationComplete();
        }, 1.0f);
    }

    void OnShowAnimationComplete()
    {
        m_PlayingAnimation = false;
    }

    void ShareMenuClicked()
    {
        if (shareScreenshotCanvas)
        {
            shareScreenshotCanvas.gameObject.SetActive(true);
        }

		// On completion the panels are set directly, without the animator and without touching
		// m_PlayingAnimation.
		ShareScreenCanvasBehaviours.Screenshot(() =>
        {
            score.SetActive(true);
            menu.SetActive(false);
        });
    }

    void ExitMenuClicked()
    {
        if (exitGameplayCanvas)
        {
            SoundManager.Click();
            exitGameplayCanvas.gameObject.SetActive(true);
        }

        // If an animation is still running, this toggle is refused while the exit canvas stays
        // shown.
        ToggleMenus();
    }

    void ExitGameplayConfirmClicked()
    {
		SoundManager.ClickAndLoadLevel("MainScreen-2.0", LoadSceneMode.Single);
    }

    void ExitGameplayCancelClicked()
    {
        SoundManager.Click();
        exitGameplayCanvas.gameObject.SetActive(false);
    }

    #region GameplayMenuBehavioursRequestBus

    /// <summary>
    /// Toggles only while the score panel is hidden, so a request while the score is already shown
    /// does nothing.
    /// </summary>
    void GameplayMenuBehavioursRequestBus.IHandler.CloseMenu()
    {
        if (score.activeSelf == false)
        {
            ToggleMenus();
        }
    }

    #endregion
}

/// <summary>
/// The bus uses a single address. The menu connects in Awake and leaves in OnDestroy, so it
/// receives CloseMenu even while disabled.
/// </summary>
public class GameplayMenuBehavioursRequestBus : EBus<GameplayMenuBehavioursRequestBus.IHandler, GameplayMenuBehavioursRequestBus.Traits>
{
    public class Traits : EBusTraits
    {
        public static EBusHandlerPolicy HandlerPolicy;
        public static EBusAddressPolicy AddressPolicy = EBusAddressPolicy.Single;
    }

    public enum Events
    {
        CloseMenu
    }

    public interface IHandler
    {
        void CloseMenu();
    }
}
