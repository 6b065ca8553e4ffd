/*
 * Builds the main menu and the popups it opens: the decks and diamonds markets, settings and the
 * pre-game boost picker. Each builder makes a canvas, adds the screen's behaviour component,
 * creates child rects, images, texts and buttons through Ui, and assigns them to that component's
 * fields, either directly or by name through Ui.Set. Market<T> holds the layout both markets share
 * and returns the component, so BuildBuyDecks can add its button sprites afterwards. Every builder
 * here ends by giving its screen an input blocker as the last child of its root.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>
        /// This animation table is shared by the three bottom menu buttons through MarketButton.
        /// Open and Close both lead back through Opened and Idle, and Hide and Show pass through
        /// Hidden.
        /// </summary>
        static readonly string[] MarketButtonStates = { "Idle:0.3", "Open:0.4>Opened", "Opened:0.3", "Hide:0.3>Hidden", "Hidden:0.3", "Show:0.3>Idle", "Close:0.4>Idle" };

        static void BuildMainScreen()
        {
            EventSystem();
            var root = Ui.Canvas("MainScreen").transform;
            Ui.Full("MenuBackground", root, false);

            // The bottom row's three buttons sit at x -240, 0 and 240, at 200 units wide each.
            var bottom = Ui.Rect("BottomButtons", root, 0, -560, 720, 160).gameObject;
            var menu = root.gameObject.AddComponent<MainMenuController>();
            menu.diamondsMarketButton = MarketButton("DiamondsMarketButton", bottom.transform, -240);
            menu.decksMarketButton = MarketButton("DecksMarketButton", bottom.transform, 0);
            menu.settingsButton = MarketButton("SettingsButton", bottom.transform, 240);
            Ui.Set(menu, "m_backgroundMusic", Art.Clip("menu-music"));

            // The top bar: diamonds, Facebook profile and the sidebar tabs.
            var top = Ui.Rect("TopBar", root, 0, 560, 720, 160).gameObject;
            // The top bar, play area and sidebar all get a ShowHide animator; only the sidebar is
            // given "Hidden" as an argument.
            Ui.ShowHide(top);
            top.AddComponent<UIResponsiveElement>();
            var diamonds = Ui.Rect("DiamondsCounter", top.transform, -220, 0, 240, 90).gameObject.AddComponent<DiamondsBehaviours>();
            diamonds.background = Ui.Image("DiamondsBackground", diamonds.transform, 0, 0, 240, 90, false);
            diamonds.numberDiamondsText = Ui.Text("DiamondsText", diamonds.transform, "", 0, 0, 240, 90);

            var facebook = Ui.Rect("FacebookUI", top.transform, 120, 0, 220, 120).gameObject.AddComponent<FacebookUIBehaviours>();
            facebook.connectButton = Ui.Button("FacebookConnectButton", facebook.transform, 0, 0, 200, 90, "Connect");
            // The connect and disconnect buttons share one rect at the same position within the
            // Facebook widget.
            facebook.disconnectButton = Ui.Button("FacebookDisconnectButton", facebook.transform, 0, 0, 200, 90, "Disconnect");
            // The profile picture is parented to the top bar, not to the Facebook widget, and sits
            // at x -40 beside it.
            facebook.profilePictureImage = Ui.Image("ProfilePicture", top.transform, -40, 0, 90, 90, false);

            var play = Ui.Rect("PlayArea", root, 0, 0, 400, 400).gameObject;
            Ui.ShowHide(play);
            play.AddComponent<UIResponsiveElement>();
            play.AddComponent<PlayBehaviour>().playButton = Ui.Button<ButtonMultiTransition>("PlayButton", play.transform, 0, 0, 360, 160, "Play");

            // The backend state widget lies under the sidebar, which covers the menu when open.
            var backendState = Ui.Rect("BackendState", root, 0, 300, 500, 120).gameObject.AddComponent<BackendStateBehaviours>();
            backendState.backgroundButton = Ui.Button("BackendStateButton", backendState.transform, 0, 0, 500, 120);
            Ui.Text("BackendStateText", backendState.backgroundButton.transform, "", 0, 0, 500, 120);
            // Each of the four named entries maps to a state of the same name; Error moves on to
            // Retry.
            backendState.mainAnimator = Ui.Animate(backendState.gameObject,
                new[] { "Idle:0.1", "Disconnected:0.5", "Loading:0.5", "Ready:0.5", "Error:1>Retry", "Retry:1" },
                "Disconnected=Disconnected", "Loading=Loading", "Ready=Ready", "Error=Error");

            // The sidebar: the tab buttons open its panels through MainMenuController.
            var tabs = new[] { "ProfileTabButton", "NotificationsTabButton" };
            for (int i = 0; i < tabs.Length; i++)
            {
                // The loop index is copied into a local so each listener keeps its own tab number.
                // A captured i would read 2 (the array length) in every listener after the loop
                // ends.
                int tabId = i;
                // The tab buttons stack down the right side at y 380 and 270, 110 units apart.
                var tab = Ui.Button<ButtonMultiTransition>(tabs[i], root, 300, 380 - 110 * i, 100, 100);
                tab.onPostClick.AddListener(() => menu.ToggleSidebarTab(tabId));
            }
            var sidebar = Ui.Rect("Sidebar", root, -60, 0, 600, Ui.MenuHeight).gameObject;
            Ui.ShowHide(sidebar, "Hidden");
            sidebar.AddComponent<SidebarUIController>();
            Ui.Image("Background", sidebar.transform, 0, 0, 600, Ui.MenuHeight, false);
            var content = Ui.Rect("ContentPanel", sidebar.transform, 0, 0, 600, Ui.MenuHeight);
            // The profile and notifications panels fill the same content rect and overlap.
            var profile = Ui.Rect("ProfilePanel", content, 0, 0, 600, Ui.MenuHeight);
            Ui.Text("ProfileTitle", profile, "Profile", 0, 500);
            Ui.Button("SidebarLoginButton", profile, 0, 300, 300, 100, "Login with Facebook").onClick.AddListener(menu.LoginWithFacebook);
            Ui.Button("SidebarLogoutButton", profile, 0, 180, 300, 100, "Logout").onClick.AddListener(menu.LogoutWithFacebook);
            var notifications = Ui.Rect("NotificationsPanel", content, 0, 0, 600, Ui.MenuHeight).gameObject.AddComponent<NotificationsPanelBehaviours>();
            Ui.Text("NotificationsTitle", notifications.transform, "Notifications", 0, 500);
            notifications.mainScrollRect = Ui.Rect("NotificationsScroll", notifications.transform, 0, 0, 560, 1000).gameObject.AddComponent<ScrollRect>();
            notifications.mainsScrollRectConetentTransform = Ui.Rect("NotificationsContent", notifications.mainScrollRect.transform, 0, 0, 560, 1000);
            // The scroll rect's content field is set by name to the content rect created just
            // above it.
            Ui.Set(notifications.mainScrollRect, "m_Content", notifications.mainsScrollRectConetentTransform);
            notifications.listItemPrefab = NotificationItemPrefab();

            menu.inputBlocker = InputBlocker(root);
        }

        static Button MarketButton(string name, Transform parent, float x)
        {
            // The label is the name without "Button": "DiamondsMarketButton" becomes
            // "DiamondsMarket" and "SettingsButton" becomes "Settings".
            var button = Ui.Button<ButtonMultiTransition>(name, parent, x, 0, 200, 140, name.Replace("Button", ""));
            Ui.Animate(button.gameObject, MarketButtonStates, "Open=Open", "Hide=Hide", "Show=Show", "Close=Close");
            return button;
        }

        static GameObject NotificationItemPrefab()
        {
            var item = Engine.CreatePrefab("NotificationItem");
            var rect = item.AddComponent<RectTransform>();
            // Items are 540 by 120, which fits inside the 560-wide notifications content.
            rect.sizeDelta = new Vector2(540, 120);
            item.AddComponent<ScrollRectContentItem>();
            return item;
        }

        /// <summary>The root of a market scene: its animation, its buttons and paging.</summary>
        static T Market<T>(string name, int slots) where T : MarketBehaviour
        {
            // The canvas root carries the opening animation, the animation controller and the
            // market component, so all three sit on one object.
            var root = Ui.Canvas(name).transform;
            Ui.ShowHide(root.gameObject, "Opening", 0.4f);
            root.gameObject.AddComponent<MarketAnimationController>();
            var background = Ui.FullButton("MarketBackgroundButton", root);
            var window = Ui.Image("MarketWindow", root, 0, 0, 640, 1000).transform;
            var market = root.gameObject.AddComponent<T>();
            // DiamondsBehaviours is fetched, not added, after T is added, so it has to be on the
            // root once T is there.
            var diamonds = market.GetComponent<DiamondsBehaviours>();
            diamonds.background = Ui.Image("MarketDiamondsBackground", window, -180, 440, 220, 80, false);
            diamonds.numberDiamondsText = Ui.Text("MarketDiamondsText", diamonds.background.transform, "", 0, 0, 220, 80);
            Ui.Set(market, "m_BackgroundButton", background);
            Ui.Set(market, "m_CloseButton", Ui.Button("MarketCloseButton", window, 270, 450, 80, 80));
            Ui.Set(market, "m_NextPageButton", Ui.Button("MarketNextPageButton", window, 250, -430, 100, 80, ">"));
            Ui.Set(market, "m_PreviousPageButton", Ui.Button("MarketPreviousPageButton", window, -250, -430, 100, 80, "<"));
            // Item slots step down 240 units at a time from y 280. With 3 slots they sit at 280,
            // 40 and -200, each 220 tall with a 20-unit gap.
            var items = new MarketItemUISlot[slots];
            for (int i = 0; i < slots; i++)
            {
                var slot = Ui.Image("MarketItem" + (i + 1), window, 0, 280 - 240 * i, 580, 220, false).gameObject.AddComponent<MarketItemUISlot>();
                slot.image = Ui.Image("ItemImage", slot.transform, -200, 0, 160, 160, false);
                slot.description = Ui.Text("ItemDescription", slot.transform, "", 0, 40, 260, 80);
                slot.actionButton = Ui.Button("ItemActionButton" + (i + 1), slot.transform, 170, 0, 200, 100);
                // The action button's background is its own target graphic, cast to Image.
                slot.actionButtonBackground = (Image)slot.actionButton.targetGraphic;
                slot.actionButtonText = Ui.Text("ItemActionText", slot.actionButton.transform, "", 20, 0, 140, 100);
                slot.actionButtonIcon = Ui.Image("ItemActionIcon", slot.actionButton.transform, -60, 0, 50, 50, false);
                slot.actionButtonAlternativeText = Ui.Text("ItemActionAlternativeText", slot.actionButton.transform, "", 0, 0, 200, 100);
                items[i] = slot;
            }
            Ui.Set(market, "m_ItemUISlots", items);
            market.inputBlocker = InputBlocker(root);
            return market;
        }

        static void BuildBuyDecks()
        {
            var market = Market<DecksMarketBehaviours>("BuyDecks", 3);
            // Only the decks market gets the button sprites for the purchasable, usable and in-use
            // states, plus a diamond icon for confirming purchases.
            market.purchasableButtonImage = Art.Sprite("deck-purchasable");
            market.usableButtonImage = Art.Sprite("deck-usable");
            market.inUseeButtonImage = Art.Sprite("deck-in-use");
            market.purchaseConfirmationIcon = Art.Sprite("diamond");
        }

        static void BuildBuyDiamonds()
        {
            // The diamonds market uses only the shared layout; its returned component is not used
            // further.
            Market<DiamondsMarketBehaviour>("BuyDiamonds", 3);
        }

        static void BuildSettings()
        {
            var root = Ui.Canvas("Settings").transform;
            Ui.ShowHide(root.gameObject, "Opening", 0.4f);
            // Settings reuses the markets' opening animation and controller but adds
            // SettingsBehaviour instead of a market.
            root.gameObject.AddComponent<MarketAnimationController>();
            var background = Ui.FullButton("SettingsBackgroundButton", root);
            var window = Ui.Image("SettingsWindow", root, 0, 0, 600, 900).transform;
            var settings = root.gameObject.AddComponent<SettingsBehaviour>();
            settings.backgroundButton = background;
            settings.mainButton = Ui.Button("SettingsCloseButton", window, 240, 390, 80, 80);
            settings.playTutorialButton = Ui.Button("PlayTutorialButton", window, 0, -330, 360, 100, "Play tutorial");
            Ui.Text("MusicLabel", window, "Music", 0, 230);
            // The three labelled sliders sit 160 units apart, from 170 down to -150, each 60 units
            // below its label.
            settings.musicVolumeSlider = Ui.Slider("MusicVolumeSlider", window, 0, 170);
            Ui.Text("SfxLabel", window, "Effects", 0, 70);
            settings.specialFxVolumeSlider = Ui.Slider("SfxVolumeSlider", window, 0, 10);
            Ui.Text("VoicesLabel", window, "Voices", 0, -90);
            settings.voicesVolumeSlider = Ui.Slider("VoicesVolumeSlider", window, 0, -150);
            settings.inputBlocker = InputBlocker(root);
        }

        static void BuildPreGame()
        {
            var root = Ui.Canvas("PreGame").transform;
            var background = Ui.FullButton("PreGameBackgroundButton", root);
            var window = Ui.Image("PreGameWindow", root, 0, 0, 640, 1000).transform;
            var pregame = root.gameObject.AddComponent<PreGameBehaviours>();
            pregame.mainAnimator = Ui.Animate(root.gameObject, new[] { "Show:0.4>Shown", "Shown:1", "Hide:0.4>Hidden", "Hidden:1" }, "Hide=Hide");
            pregame.backgroundButton = background;
            pregame.closeButton = Ui.Button("PreGameCloseButton", window, 270, 450, 80, 80);
            pregame.playButton = Ui.Button("PreGamePlayButton", window, 0, -400, 360, 120, "Play");

            // DiamondsBehaviours and, further down, SelectedBoostsBehaviours are fetched after the
            // other components are added, so they have to be present on the root by then.
            var diamonds = root.GetComponent<DiamondsBehaviours>();
            diamonds.background = Ui.Image("PreGameDiamondsBackground", window, -180, 440, 220, 80, false);
            diamonds.numberDiamondsText = Ui.Text("PreGameDiamondsText", diamonds.background.transform, "", 0, 0, 220, 80);
            // Unlike the other diamond counters, this one sets explicitRefreshUIOnly to false.
            diamonds.explicitRefreshUIOnly = false;

            var select = root.gameObject.AddComponent<SelectBoostsBehaviours>();
            select.previousBoostButton = Ui.Button("PreviousBoostButton", window, -250, 200, 80, 120, "<");
            select.nextBoostButton = Ui.Button("NextBoostButton", window, 250, 200, 80, 120, ">");
            select.boostImage = Ui.Image("BoostImage", window, 0, 260, 160, 160, false);
            select.boostName = Ui.Text("BoostName", window, "", 0, 150, 400, 60);
            select.boostDescription = Ui.Text("BoostDescription", window, "", 0, 80, 440, 80);
            select.boostPrice = Ui.Text("BoostPrice", window, "", -60, -10, 120, 60);
            select.boostSelectButton = Ui.Button("SelectBoostButton", window, 100, -10, 200, 80, "Select");
            select.enoughDiamonds = Color.white;
            // The price text colour switches between white and a light red depending on whether
            // the player has enough diamonds.
            select.notEnoughDiamonds = new Color(1f, 0.3f, 0.3f, 1f);

            var selected = root.GetComponent<SelectedBoostsBehaviours>();
            string[] slots = { "first", "second", "third" };
            for (int i = 0; i < 3; i++)
            {
                var button = Ui.Button("SelectedBoost" + (i + 1), window, -200 + 200 * i, -180, 140, 140);
                // Field names are built from the ordinal, so slot 0 fills firstBoostButton and
                // firstBoostImage, and slot 2 fills thirdBoostButton and thirdBoostImage.
                Ui.Set(selected, slots[i] + "BoostButton", button);
                Ui.Set(selected, slots[i] + "BoostImage", (Image)button.targetGraphic);
            }
            pregame.inputBlocker = InputBlocker(root);
        }
    }
}
