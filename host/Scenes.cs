/*
 * Registers a builder for each scene name with Engine and holds the builders for boot, persistent
 * services, splash, loading and the small popups, plus helpers the other builders share. Scenes
 * move on to one another by name: Boot names PersistentObjects and the splash names
 * MainScreen-2.0, so those strings must match the names passed to RegisterAll. EventSystem,
 * InputBlocker and Throbber are called from builders across the partial class.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// The scene files are not in the repository: one builder per scene the code loads by name makes
    /// the objects, components, prefabs, animator tables and serialized values that scene needs.
    /// </summary>
    static partial class Scenes
    {
        public const string Boot = "Boot";
        public const string Loading = "Loading";
        /// <summary>A popup's entrance, and its exit that reports OnEndAnimationComplete.</summary>
        static readonly string[] EndAnimationStates = { "Start:0.3>Idle", "Idle:1", "End:0.3>Closed!OnEndAnimationComplete", "Closed:1" };

        /// <summary>
        /// Each name here is the one scene-loading code asks for. Some names come from SceneList or
        /// the constants above, and the rest are literals that must match the strings other scenes
        /// pass.
        /// </summary>
        public static void RegisterAll()
        {
            Engine.RegisterScene(Boot, BuildBoot);
            Engine.RegisterScene("PersistentObjects", BuildPersistentObjects);
            Engine.RegisterScene("Splash", BuildSplash);
            Engine.RegisterScene("MainScreen-2.0", BuildMainScreen);
            Engine.RegisterScene(SceneList.TutorialConfirmation, BuildTutorialConfirmation);
            Engine.RegisterScene(SceneList.PreGame, BuildPreGame);
            Engine.RegisterScene(Loading, BuildLoading);
            Engine.RegisterScene("GamePlay-2.0", BuildGamePlay);
            Engine.RegisterScene("FloatingMessage-2.0", BuildFloatingMessage);
            Engine.RegisterScene("WaitingBackendResponse", BuildWaitingBackendResponse);
            Engine.RegisterScene("BuyDecks-2.0", BuildBuyDecks);
            Engine.RegisterScene("BuyDiamonds-2.0", BuildBuyDiamonds);
            Engine.RegisterScene("Settings-2.0", BuildSettings);
        }

        static void BuildBoot()
        {
            // The boot scene holds only the device simulator, which is told to load
            // PersistentObjects next.
            Ui.Add<SimulateDeviceForSocialIdProviders>("SimulateDevice").nextScene = "PersistentObjects";
        }

        static void BuildPersistentObjects()
        {
            Ui.Add<ApplicationBootstrap>("ApplicationBootstrap");
            Ui.Add<BackendInitializer>("BackendInitializer");

            // The sound manager gets its six click and card clips plus separate Sound and Sfx
            // mixer groups.
            var sound = Ui.Add<SoundManager>("SoundManager");
            sound.clickAudioClip = Art.Clip("click");
            sound.boostAudioClip = Art.Clip("boost");
            sound.cardDrawedClip = Art.Clip("card-drawed");
            sound.cardPlacedClip = Art.Clip("card-placed");
            sound.cardRotatedClip = Art.Clip("card-rotated");
            sound.cardWrongAudioClip = Art.Clip("card-wrong");
            sound.soundMixerGroup = Art.MixerGroup("Sound");
            sound.sfxMixerGroup = Art.MixerGroup("Sfx");

            Ui.Add<DeckManagerComponent>("DeckManager");
            // The boost table is loaded from Resources and assigned to the boost manager by field
            // name.
            Ui.Set(Ui.Add<BoostManagerComponent>("BoostManager"), "m_BoostDataTable", Resources.Load<BoostDataTable>("BoostDataTable"));
            Ui.Add<FacebookController>("FacebookController");
            EventSystem();
        }

        static void EventSystem()
        {
            var go = Ui.Go("EventSystem");
            // DragCorrector is added next to every EventSystem this helper creates.
            go.AddComponent<EventSystem>();
            go.AddComponent<DragCorrector>();
        }

        /// <summary>The full-screen invisible image every ScreenBehaviours uses to block input.</summary>
        static Image InputBlocker(Transform parent)
        {
            var blocker = Ui.Full("InputBlocker", parent);
            // Fully transparent black makes the blocker invisible; it starts inactive, so nothing
            // is blocked until it is turned on.
            blocker.color = new Color(0f, 0f, 0f, 0f);
            blocker.gameObject.SetActive(false);
            return blocker;
        }

        static void BuildSplash()
        {
            EventSystem();
            var canvas = Ui.Canvas("SplashCanvas").transform;
            var splash = canvas.gameObject.AddComponent<Splash>();
            // The next scene's name has to match the main screen's registered name,
            // "MainScreen-2.0".
            splash.nextLevel = "MainScreen-2.0";
            splash.logoList = new[] { Ui.Image("StudioLogo", canvas, 0, 150, 400, 200, false), Ui.Image("GameLogo", canvas, 0, -150, 400, 200, false) };
            // Each phase is set separately: 0.5 to fade in, 1 visible and 0.5 to fade out.
            splash.fadeInDuration = 0.5f;
            splash.visibleDuration = 1f;
            splash.fadeOutDuration = 0.5f;
        }

        static void BuildLoading()
        {
            EventSystem();
            var canvas = Ui.Canvas("LoadingCanvas").transform;
            canvas.gameObject.AddComponent<LoadingScreen>();
            Ui.Text("LoadingText", canvas, "Loading", 0, -150);
            Throbber(canvas);
        }

        static CircularThrobber Throbber(Transform parent)
        {
            var go = Ui.Rect("Throbber", parent, 0, 0, 120, 120).gameObject;
            // The throbber's image ignores raycasts, so it never catches clicks meant for the UI
            // around it.
            go.AddComponent<Image>().raycastTarget = false;
            var throbber = go.AddComponent<CircularThrobber>();
            Ui.Set(throbber, "m_Sprites", new[] { Art.Sprite("throbber-0"), Art.Sprite("throbber-1"), Art.Sprite("throbber-2"), Art.Sprite("throbber-3") });
            return throbber;
        }

        static void BuildFloatingMessage()
        {
            var root = Ui.Canvas("FloatingMessage").transform;
            // The background dims everything behind the message to 50% black.
            Ui.Full("FloatingMessageBackground", root).color = new Color(0f, 0f, 0f, 0.5f);
            var message = root.gameObject.AddComponent<FloatingMessage>();
            // The shared table's End state reports OnEndAnimationComplete when it finishes
            // closing.
            Ui.Animate(root.gameObject, EndAnimationStates, "End=End");
            var window = Ui.Image("MessageWindow", root, 0, 0, 600, 700).transform;
            message.titleContent = Ui.Text("MessageTitle", window, "", 0, 280, 560, 80);
            message.messageImage = Ui.Image("MessageImage", window, 0, 120, 200, 200, false);
            message.messageContent = Ui.Text("MessageContent", window, "", 0, -40, 560, 160);
            message.okButton = Ui.Button("MessageOkButton", window, 0, -250, 300, 100);
            message.okButtonText = Ui.Text("MessageOkButtonText", message.okButton.transform, "", 0, 0, 300, 100);
            message.okButtonIcon = Ui.Image("MessageOkButtonIcon", message.okButton.transform, -110, 0, 60, 60, false);
            message.closeButton = Ui.Button("MessageCloseButton", window, 260, 310, 70, 70);
        }

        static void BuildWaitingBackendResponse()
        {
            var root = Ui.Canvas("WaitingBackendResponse").transform;
            Ui.Full("WaitingBackground", root).color = new Color(0f, 0f, 0f, 0.5f);
            var screen = root.gameObject.AddComponent<WaitingBackendResponseScreenBehaviours>();
            screen.inputBlocker = InputBlocker(root);
            // Open and Close move between the Closed and Opened states.
            screen.mainAnimator = Ui.Animate(root.gameObject, new[] { "Closed:1", "Open:0.3>Opened", "Opened:1", "Close:0.3>Closed" }, "Open=Open", "Close=Close");
            Ui.Text("WaitingText", root, "Please wait", 0, -150);
            Throbber(root);
        }

        static void BuildTutorialConfirmation()
        {
            var root = Ui.Canvas("TutorialConfirmation").transform;
            Ui.Full("TutorialConfirmationBackground", root).color = new Color(0f, 0f, 0f, 0.5f);
            var window = Ui.Image("TutorialConfirmationWindow", root, 0, 0, 600, 600).transform;
            // The confirmation reuses the shared end-animation table, so closing it also reports
            // OnEndAnimationComplete.
            Ui.Animate(root.gameObject, EndAnimationStates, "End=End");
            var screen = root.gameObject.AddComponent<TutorialConfirmationScreenBehaviour>();
            Ui.Text("TutorialQuestion", window, "Do you want to play the tutorial?", 0, 150, 560, 120);
            Ui.Set(screen, "m_YesButton", Ui.Button("TutorialYesButton", window, -140, -150, 220, 100, "Yes"));
            Ui.Set(screen, "m_NoButton", Ui.Button("TutorialNoButton", window, 140, -150, 220, 100, "No"));
            Ui.Set(screen, "m_CloseButton", Ui.Button("TutorialCloseButton", window, 260, 260, 70, 70));
        }
    }
}
