/*
 * Drives the main menu's bottom buttons and sidebar. Awake hooks the three buttons to their
 * handlers and hands the same buttons to MarketAnimationController. The backend state keeps the
 * two market buttons clickable only while it is Ready. Each market handler checks the backend
 * services first and shows a "Try again later" message when one isn't ready. Otherwise it opens
 * the market through MarketAnimationController and calls BlockInput.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : ScreenBehaviours, BackendBus.IHandler
{
    [Header("Bottom Buttons References")]
    public Button diamondsMarketButton;
    public Button decksMarketButton;
    public Button settingsButton;

    protected void Awake()
    {
        base.Awake();
        diamondsMarketButton.onClick.AddListener(ShowDiamondsMarket);
        decksMarketButton.onClick.AddListener(ShowDecksMarket);
        settingsButton.onClick.AddListener(ShowSettings);

        // This must run before any Open call, because Open and Close look each button up in this
        // map and log an error when one is missing.
        MarketAnimationController.diamondsMarketButton = diamondsMarketButton;
        MarketAnimationController.decksMarketButton = decksMarketButton;
        MarketAnimationController.settingsButton = settingsButton;
    }
    protected void OnEnable()
    {
        BackendBus.Connect (this);
        // Replaying the current state makes the buttons match the backend even when no change
        // event follows.
        HandleBackendState(Backend.CurrentState);
    }
    protected void Start()
    {
        // Show main menu hiden items.
        UIBehavioursBus.Broadcast (UIBehavioursBus.Events.OnShowElements, new int[0]);

        PlayBackgroundMusic(true);
    }
    protected void OnDisable()
    {
        StopBackgroundMusic();
        BackendBus.Disconnect(this);
    }

    public void LoginWithFacebook()
    {
        SoundManager.Click();
        FacebookController.Login();
    }
    public void LogoutWithFacebook()
    {
        SoundManager.Click();
        FacebookController.Logout();
    }

    /// <summary>
    /// If the sidebar is fully shown, clicking the active tab hides it and restores the hidden menu
    /// elements, while clicking another tab just switches to it. If the sidebar is fully hidden,
    /// the menu elements are hidden and the sidebar opens on that tab. While it animates between
    /// the two, neither check holds and the click is ignored.
    /// </summary>
    public void ToggleSidebarTab(int tabId)
    {
        if (SidebarUIController.IsShown())
        {
            if (SidebarUIController.IsTabActive(tabId))
            {
                SidebarUIController.Hide(tabId);
                UIBehavioursBus.Broadcast(UIBehavioursBus.Events.OnShowElements, new int[0]);
            }
            else
            {
                SidebarUIController.SetActiveTab(tabId);
            }
        }
        else if (SidebarUIController.IsHidden())
        {
            UIBehavioursBus.Broadcast(UIBehavioursBus.Events.OnHideElements, new int[0]);
            SidebarUIController.Show(tabId);
        }
    }

    public void ShowDiamondsMarket()
    {
        SoundManager.Click();
        
        if (!Backend.UserInfoService.IsServiceReady())
        {
            FloatingMessage.ShowPlainTextMessage(
                "Try again later",
                "Diamonds market\nunavailable",
                "Continue");
            return;
        }
        // Purchase service ready.
        if (Backend.PurchaseService.IsServiceReady())
        {
            // IsOpened only covers the Opened state. Once the market animator reaches Shown or
            // Hidden, this check passes, and Open itself refuses because the state isn't Closed.
            if (!MarketAnimationController.IsOpened())
            {
                MarketAnimationController.Open(MarketAnimationController.MarketType.Diamonds, 0.0f);
                BlockInput();
            }
        }
        else
        {
            FloatingMessage.ShowPlainTextMessage(
                "Try again later",
                "Diamonds market\nunavailable",
                "Continue");
        }
    }
    public void ShowDecksMarket()
    {
        SoundManager.Click();

        if (!Backend.UserInfoService.IsServiceReady())
        {
            FloatingMessage.ShowPlainTextMessage(
                "Try again later",
                "Decks market\nunavailable!",
                "Continue");
            return;
        }

        // Backend items shop service ready.
        if (Backend.ItemsShopService.IsServiceReady())
        {
            if (!MarketAnimationController.IsOpened())
            {
                MarketAnimationController.Open(MarketAnimationController.MarketType.Deck, 0.0f);
                BlockInput();
            }
        }
        else
        {
            FloatingMessage.ShowPlainTextMessage(
                "Try again later",
                "Decks market\nunavailable!",
                "Continue");
        }
    }
    /// <summary>
    /// Settings needs no backend service, so it opens without the readiness checks.
    /// </summary>
    private void ShowSettings()
    {
        SoundManager.Click();
        if (!MarketAnimationController.IsOpened())
        {
            MarketAnimationController.Open(MarketAnimationController.MarketType.Settings, 0.0f);
            BlockInput();
        }
    }

    public void OnStateChange (Backend.State oldSate, Backend.State newState) 
    {
        HandleBackendState(newState);
    }
    private void HandleBackendState(Backend.State newState)
    {
        var enableButtons = newState == Backend.State.Ready;
        diamondsMarketButton.interactable = enableButtons;
        decksMarketButton.interactable = enableButtons;
    }
}
