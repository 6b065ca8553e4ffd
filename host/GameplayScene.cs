/*
 * Builds the gameplay scene in code. It creates a game mode, a camera with shake and zoom control,
 * a 100 by 100 slot board with its score and shadow prefabs, and a canvas drawn by the camera.
 * That canvas holds the hand area, card previews, score panel, menu, boost slots and messages.
 * BuildGamePlay runs top to bottom, and each step is handed only objects made above it, so the
 * board, hand, score and messages all exist before the MelveviaGame and MelveviaState objects are
 * created and wired to them. The helper methods make prefabs with Engine.CreatePrefab and fill in
 * their components; Ui.Set assigns most of the results to fields by name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    static partial class Scenes
    {
        /// <summary>Board slots, as GameBoard counts them; the first card goes in the centre (50, 50).</summary>
        public const int BoardSlots = 100;
        /// <summary>
        /// World length of one card side. It scales both the board mesh (100 slots × 5.75 = 575
        /// units per side) and the card sprite, which SpritePrefab requests at 575 by 575.
        /// </summary>
        const float CardWorldSize = 5.75f;

        /// <summary>
        /// The order of creation matters: the mode comes first because later lines read its depth
        /// and distance values, and the game and state objects come last because they take
        /// references to nearly everything built before them.
        /// </summary>
        static void BuildGamePlay()
        {
            // Each scene makes its own EventSystem, so the buttons and card input built below have
            // one here.
            EventSystem();
            // The game mode wakes first: the camera controller reads it in its Awake.
            var mode = Ui.Add<MelveviaGameMode>("GameMode");

            var camera = Ui.Add<Camera>("Main Camera");
            // The camera stays on the centre axis at the mode's camera depth. The board root below
            // sits at the mode's board depth, so the gap between the two values is how far the
            // camera looks down onto the board.
            camera.transform.position = new Vector3(0f, 0f, mode.cameraDepthValue);
            // The soft shake type is fixed here, on the camera object that the controller is added
            // to later.
            var shake = camera.gameObject.AddComponent<CameraEffects.ShakeCameraEffect>();
            shake.shakeType = CameraEffects.ShakeCameraEffect.ShakeType.Soft;

            // The board: its root is what the camera zooms; cards are placed under it.
            var boardRoot = Ui.Go("Board");
            boardRoot.transform.position = new Vector3(0f, 0f, mode.boardDepthValue);
            var boardObject = Ui.Go("GameBoard", boardRoot.transform);
            // The mesh covers every slot: 100 × 5.75 gives a 575 by 575 area. Its zero depth keeps
            // it flat in the board plane.
            boardObject.AddComponent<MeshRenderer>().meshSize = new Vector3(BoardSlots * CardWorldSize, BoardSlots * CardWorldSize, 0f);
            var board = boardObject.AddComponent<GameBoard>();
            // Width and height are both the slot count, giving a square 100 by 100 grid whose
            // centre slot (50, 50) takes the first card.
            board.width = BoardSlots;
            board.height = BoardSlots;
            board.scoreSinglePrefab = ScoreSinglePrefab();
            board.scoreDoublePrefab = ScoreBonusPrefab("ScoreDouble");
            board.scoreTriplePrefab = ScoreBonusPrefab("ScoreTriple");
            // The highlight prefab is a plain sprite that gets a ScoreHighlight component; the
            // board keeps that component, not the GameObject.
            board.scoreHighlightPrefab = SpritePrefab("ScoreHighlight").AddComponent<ScoreHighlight>();
            // Two sprite prefabs mark where a card would land: one for a legal spot and one for an
            // illegal spot.
            board.shadowValid = SpritePrefab("ShadowValid");
            board.shadowInvalid = SpritePrefab("ShadowInvalid");

            // The controller is added only once the board exists. It gets the root transform,
            // which it moves to zoom, and the GameBoard component separately.
            var controller = camera.gameObject.AddComponent<CameraController>();
            controller.board = boardRoot;
            controller.gameBoard = board;

            // The gameplay canvas is drawn by the camera on the UI plane and follows it.
            var canvas = Ui.CameraCanvas("GameplayCanvas", camera, mode.uiDistance).transform;
            // The screen behaviour sits on the canvas. It receives the invalid-move panel and the
            // input blocker near the end of the build.
            var screen = canvas.gameObject.AddComponent<GamePlayScreenBehaviours>();

            // The hand background fills the screen width and is 440 canvas units tall, centred 700
            // units below the middle.
            var handArea = Ui.Image("HandBackground", canvas, 0, -700, Ui.ScreenWidth, 440, false);
            Ui.Add<UIHand>("UIHand", canvas).background = handArea.gameObject;
            var slots = new Transform[3];
            // Slot x positions come out as -190, 0 and 190. At 170 units wide, that leaves a
            // 20-unit gap between neighbours.
            for (int i = 0; i < 3; i++) slots[i] = Ui.Rect("CardSlot" + (i + 1), handArea.transform, -190 + 190 * i, 0, 170, 170);
            // The pile sits at x 420, to the right of the third slot at 190.
            var pile = Ui.Rect("Pile", handArea.transform, 420, 0, 160, 200).gameObject.AddComponent<UIPilecardsBehaviour>();
            var spawn = Ui.Rect("PileSpawnPoint", pile.transform, 0, 0, 150, 150);
            // The same spawn rect is passed to the Hand below, so the pile and the hand both use
            // one start point for drawn cards.
            Ui.Set(pile, "m_CardSpawnPoint", spawn.gameObject);
            Ui.Set(pile, "m_PilecardsBack", Ui.Image("PileBack", pile.transform, 0, 0, 150, 190, false));
            Ui.Set(pile, "m_PilecardsSide", Ui.Image("PileSide", pile.transform, -80, 0, 15, 190, false));

            var preview = new CardPreviewUISlot[3];
            for (int i = 0; i < 3; i++)
            {
                // The three preview slots sit at x -120, 0 and 120, at y -420, which is above the
                // hand background.
                var slot = Ui.Rect("NextCard" + (i + 1), canvas, -120 + 120 * i, -420, 100, 100).gameObject.AddComponent<CardPreviewUISlot>();
                slot.cardImage = Ui.Image("NextCardImage", slot.transform, 0, 0, 90, 90, false);
                slot.border = Ui.Image("NextCardBorder", slot.transform, 0, 0, 100, 100, false);
                preview[i] = slot;
            }

            // Hand cards live under the camera, in world units, so they follow pans.
            var hand = Ui.Add<Hand>("Hand", camera.transform);
            // The hand lives in world space, so the canvas slot spacing of 190 is converted to
            // world units with the canvas scale; for example, a scale of 0.01 gives 1.9 units.
            float slotSpacing = 190f * canvas.localScale.x;
            Ui.Set(hand, "m_CardPrefab", CardPrefab());
            Ui.Set(hand, "m_DrawCardActorPrefab", ActorPrefab<DrawCardActor>("DrawCardActor"));
            Ui.Set(hand, "m_PutbackCardActorPrefab", ActorPrefab<PutbackCardActor>("PutbackCardActor"));
            Ui.Set(hand, "m_CardSlots", slots);
            Ui.Set(hand, "m_CardSpawnPoint", spawn);
            Ui.Set(hand, "m_NextCardSlots", preview);
            // A card covers 90% of the slot spacing, so 1.9 gives 1.71 world units and leaves a
            // small gap between cards.
            Ui.Set(hand, "m_CardWorldSpaceSize", slotSpacing * 0.9f);
            // The row height is the hand background's y of -700 converted to world units, minus
            // the camera's y (0 here), so a scale of 0.01 gives -7. The depth is uiDistance, so
            // the effect row lies on the canvas plane.
            Ui.Set(hand, "m_ExtraCardsEffect", ExtraCardsEffect(hand.transform, -700f * canvas.localScale.x - camera.transform.position.y, mode.uiDistance, slotSpacing));

            // Score panel and gameplay menu at the top.
            var top = Ui.Rect("TopPanel", canvas, 0, 840, Ui.ScreenWidth, 240);
            // The score panel and the menu panel below span the same top rect; the menu animator
            // switches which one is shown.
            var scorePanel = Ui.Rect("ScorePanel", top, 0, 0, Ui.ScreenWidth, 240).gameObject;
            var scoreText = Ui.Text("ScoreDisplay", scorePanel.transform, "000", 0, 20, 300, 120);
            var score = scoreText.gameObject.AddComponent<ScoreDisplay>();
            scoreText.gameObject.AddComponent<EffectUpDown>();
            scoreText.gameObject.AddComponent<EffectGelatin>();
            var single = Ui.Text("SingleScore", scorePanel.transform, "0", -300, -70, 120, 60).gameObject;
            var dbl = Ui.Text("DoubleScore", scorePanel.transform, "0", 300, -70, 120, 60).gameObject;
            var triple = Ui.Text("TripleScore", scorePanel.transform, "0", 420, -70, 120, 60).gameObject;
            var menuPanel = Ui.Rect("MenuPanel", top, 0, 0, Ui.ScreenWidth, 240).gameObject;
            var gameplayMenu = top.gameObject.AddComponent<GameplayMenuBehaviours>();
            Ui.Set(gameplayMenu, "menuButton", Ui.Button("MenuButton", top, -460, 0, 120, 120, "Menu"));
            // The animator alternates between Score and Menu states, reached through the ShowMenu
            // and ShowScore entries that the extra arguments name.
            Ui.Set(gameplayMenu, "m_MenuAnimator", Ui.Animate(top.gameObject, new[] { "Score:0.5", "ShowMenu:1>Menu", "Menu:0.5", "ShowScore:1>Score" }, "ShowMenu=ShowMenu", "ShowScore=ShowScore"));
            Ui.Set(gameplayMenu, "score", scorePanel);
            Ui.Set(gameplayMenu, "menu", menuPanel);
            Ui.Set(gameplayMenu, "shareButton", Ui.Button("ShareButton", menuPanel.transform, -100, 0, 180, 120, "Share"));
            Ui.Set(gameplayMenu, "exitButton", Ui.Button("ExitButton", menuPanel.transform, 120, 0, 180, 120, "Exit"));

            // The autoplay button is wired further down, once the game object it calls exists.
            var autoplay = Ui.Button("AutoplayButton", canvas, 460, 600, 120, 100, "Auto");

            var boostMenu = Ui.Rect("BoostMenu", canvas, -450, -250, 160, 500).gameObject.AddComponent<BoostMenuBehaviours>();
            boostMenu.boostUISlots = new BoostUISlot[3];
            for (int i = 0; i < 3; i++)
            {
                // Boost slots are stacked vertically at y 160, 0 and -160 inside the 500-unit-tall
                // menu, each 150 units square.
                var slot = Ui.Rect("BoostSlot" + (i + 1), boostMenu.transform, 0, 160 - 160 * i, 150, 150).gameObject.AddComponent<BoostUISlot>();
                slot.clickButton = Ui.Button("BoostButton" + (i + 1), slot.transform, 0, 0, 150, 150);
                // The slot's image is the button's own target graphic, cast to Image, so the label
                // and the picture share the button's rect.
                slot.image = (Image)slot.clickButton.targetGraphic;
                slot.label = Ui.Text("BoostLabel" + (i + 1), slot.transform, "", 0, -60, 150, 40);
                boostMenu.boostUISlots[i] = slot;
            }

            var messages = MessagesBox(canvas);
            var invalid = Ui.Rect("InvalidMove", canvas, 0, 300, 700, 120).gameObject;
            Ui.Text("InvalidMoveText", invalid.transform, "Invalid move", 0, 0, 700, 120);
            // The invalid-move panel has show and hide states. It starts inactive, and the screen
            // behaviour is the one holding it.
            Ui.Animate(invalid, new[] { "Show:0.3>Shown", "Shown:1", "Hide:0.3>Hidden", "Hidden:1" }, "Hide=Hide");
            invalid.SetActive(false);
            screen.invalidMoveMessage = invalid;

            // The game itself.
            var game = Ui.Add<MelveviaGame>("MelveviaGame");
            game.board = board;
            game.hand = hand;
            game.score = score;
            game.messages = messages;
            // The three texts from the score panel are passed in order: single at x -300, double
            // at 300 and triple at 420.
            game.S_score = single;
            game.D_score = dbl;
            game.T_score = triple;
            Ui.Set(game, "m_TutorialManagePrefab", TutorialManagerPrefab());
            // The listener is added here and not where the button was made, because the game
            // component did not exist until just above.
            autoplay.onClick.AddListener(game.Autoplay);
            // The state object shares the same board, game and hand references that the game
            // holds.
            var state = Ui.Add<MelveviaState>("MelveviaState");
            state.board = board;
            state.game = game;
            state.hand = hand;

            // The share and exit dialogs are separate canvases outside the gameplay canvas; only
            // the menu behaviour is given references to them.
            ShareAndExitCanvases(gameplayMenu);
            // The blocker is created last under the canvas, so it is the last child and is drawn
            // over the other gameplay UI.
            screen.inputBlocker = InputBlocker(canvas);
            Ui.Set(screen, "m_backgroundMusic", Art.Clip("gameplay-music"));
        }

        /// <summary>
        /// The sprite is requested at 100 pixels per unit of size, truncated to an int. Size 1
        /// gives 100 by 100, and the card's 5.75 gives 575 by 575.
        /// </summary>
        static GameObject SpritePrefab(string name, float size = 1f)
        {
            var go = Engine.CreatePrefab(name);
            go.AddComponent<SpriteRenderer>().sprite = Art.Sprite(name, (int)(100 * size), (int)(100 * size));
            return go;
        }

        static Card CardPrefab()
        {
            // The card gets a 2D box collider and CardEvent besides its Card component, so it can
            // take pointer input.
            var go = SpritePrefab("Card", CardWorldSize);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<CardEvent>();
            return go.AddComponent<Card>();
        }

        /// <summary>
        /// The constraint lets both DrawCardActor and PutbackCardActor use this builder. The
        /// SplineComponent is looked up, not added, so it has to be on the object once T is added.
        /// </summary>
        static T ActorPrefab<T>(string name) where T : DrawCardActor
        {
            var go = SpritePrefab(name);
            var actor = go.AddComponent<T>();
            // There is a single Hermite segment that leaves upward (tangent +2 in y) and arrives
            // moving downward (-2 in y), so the card arcs between its ends.
            go.GetComponent<SplineComponent>().segments = new[] { new HermiteCurve { startTangent = new Vector3(0f, 2f, 0f), endTangent = new Vector3(0f, -2f, 0f) } };
            actor.duration = 0.5f;
            // The y angle runs linearly from 180 at the start to 0 at the end, turning the card
            // half a turn over the 0.5-second move.
            actor.yAngle = AnimationCurve.Linear(0f, 180f, 1f, 0f);
            return actor;
        }

        static ScoreSingle ScoreSinglePrefab()
        {
            var go = SpritePrefab("ScoreSingle");
            go.AddComponent<AudioSource>().clip = Art.Clip("score-single");
            var single = go.AddComponent<ScoreSingle>();
            single.animationType = ScoreSingle.AnimationType.Spline;
            single.animationDuration = 0.6f;
            // Both tangents point along +x, so the score sprite's path starts and ends moving
            // right.
            single.hermiteCurve = new HermiteCurve { startTangent = new Vector3(1f, 0f, 0f), endTangent = new Vector3(1f, 0f, 0f) };
            return single;
        }

        static ScoreBonus ScoreBonusPrefab(string name)
        {
            var go = SpritePrefab(name);
            // The clip name is the lower-case prefab name, so "ScoreDouble" loads "scoredouble"
            // and "ScoreTriple" loads "scoretriple".
            go.AddComponent<AudioSource>().clip = Art.Clip(name.ToLowerInvariant());
            var bonus = go.AddComponent<ScoreBonus>();
            bonus.animationDuration = 0.8f;
            return bonus;
        }

        static EffectExtraCards ExtraCardsEffect(Transform hand, float rowY, float rowZ, float spacing)
        {
            // The effect is parented under the hand, so its row positions are relative to the
            // hand.
            var effect = Ui.Add<EffectExtraCards>("ExtraCardsEffect", hand);
            const float travel = 6f;
            effect.wrapper = Ui.Go("ExtraCardsWrapper", effect.transform);
            // The wrapper starts 6 units to the right of the row. Its old and new children sit 6
            // units to its left and right, which puts them at 0 and 12 relative to the effect.
            effect.wrapper.transform.localPosition = new Vector3(travel, rowY, rowZ);
            effect.wrapper_old = Ui.Go("ExtraCardsOld", effect.wrapper.transform);
            effect.wrapper_old.transform.localPosition = new Vector3(-travel, 0f, 0f);
            effect.wrapper_new = Ui.Go("ExtraCardsNew", effect.wrapper.transform);
            effect.wrapper_new.transform.localPosition = new Vector3(travel, 0f, 0f);
            // The wrapper is hidden until the effect runs; the final place stays at x 0 on the
            // same row height and depth.
            effect.wrapper.SetActive(false);
            effect.final_place = Ui.Go("ExtraCardsFinalPlace", effect.transform);
            effect.final_place.transform.localPosition = new Vector3(0f, rowY, rowZ);
            // The start position and step are both one slot spacing, so with 1.9 the positions run
            // -1.9, 0, 1.9.
            effect.pos_x = -spacing;
            effect.step = spacing;
            effect.speed = 15f;
            return effect;
        }

        static Messages MessagesBox(Transform canvas)
        {
            var box = Ui.Add<Messages>("Messages", canvas);
            var root = Ui.Rect("MessageRoot", box.transform, 0, 150, 800, 200).gameObject;
            Ui.Set(box, "m_Root", root);
            Ui.Set(box, "m_TextMessage", Ui.Text("MessageText", root.transform, "", 0, 0, 800, 200));
            // The open and close durations set below (0.3) match the 0.3 given to the Open and
            // Close entries in this table.
            Ui.Set(box, "m_MessageAnimator", Ui.Animate(root, new[] { "Open:0.3>Shown", "Shown:1", "Close:0.3>Closed", "Closed:1" }, "Close=Close"));
            var voice = box.gameObject.AddComponent<AudioSource>();
            voice.clip = Art.Clip("messages-voice", 20f);
            Ui.Set(box, "m_AudioSource", voice);
            Ui.Set(box, "m_OpenAnimationDuration", 0.3f);
            Ui.Set(box, "m_CloseAnimationDuration", 0.3f);
            return box;
        }

        static void ShareAndExitCanvases(GameplayMenuBehaviours gameplayMenu)
        {
            var shareCanvas = Ui.Canvas("ShareCanvas", Ui.ScreenHeight);
            var share = shareCanvas.gameObject.AddComponent<ShareScreenCanvasBehaviours>();
            // The publish panel holds the capture image, confirm button and close button. The
            // message panel below covers the case where the screenshot is not saved.
            var publish = Ui.Image("SharePublish", shareCanvas.transform, 0, 0, 900, 1200);
            Ui.Set(share, "canvasPublish", publish.gameObject);
            Ui.Set(share, "captureImage", Ui.Image("ShareCapture", publish.transform, 0, 100, 500, 800, false));
            Ui.Set(share, "shareConfirmButton", Ui.Button("ShareConfirmButton", publish.transform, -150, -480, 260, 110, "Share"));
            Ui.Set(share, "shareCloseButton", Ui.Button("ShareCloseButton", publish.transform, 380, 530, 90, 90));
            var message = Ui.Image("ShareMessage", shareCanvas.transform, 0, 0, 800, 500);
            Ui.Set(share, "canvasMessage", message.gameObject);
            Ui.Set(share, "message", Ui.Text("ShareMessageText", message.transform, "The screenshot could not be saved.", 0, 60, 700, 200));
            Ui.Set(share, "messageCloseButton", Ui.Button("ShareMessageCloseButton", message.transform, 0, -160, 260, 110, "Close"));
            // The flash overlay fills the share canvas and is passed to the share behaviour as its
            // overlay.
            Ui.Set(share, "overlay", Ui.Full("ShareFlash", shareCanvas.transform, false));
            Ui.Set(gameplayMenu, "shareScreenshotCanvas", shareCanvas);
            Ui.Set(gameplayMenu, "ShareScreenCanvasBehaviours", share);

            var exitCanvas = Ui.Canvas("ExitCanvas", Ui.ScreenHeight);
            // The exit window holds the question and two buttons at x -160 and 160, below the
            // text.
            var window = Ui.Image("ExitWindow", exitCanvas.transform, 0, 0, 800, 500).transform;
            Ui.Text("ExitQuestion", window, "Leave this game?", 0, 100, 700, 120);
            Ui.Set(gameplayMenu, "exitGameplayCanvas", exitCanvas);
            Ui.Set(gameplayMenu, "exitGameplayConfirmButton", Ui.Button("ExitConfirmButton", window, -160, -120, 260, 110, "Yes"));
            Ui.Set(gameplayMenu, "exitCameplayCancelButton", Ui.Button("ExitCancelButton", window, 160, -120, 260, 110, "No"));
        }

        static TutorialManager TutorialManagerPrefab()
        {
            // The tutorial is a prefab that the game gets through Ui.Set and does not create here.
            var root = Engine.CreatePrefab("Tutorial");
            var rect = root.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(Ui.ScreenWidth, Ui.ScreenHeight);
            // The rect is the full screen size and is centred at half the screen width and height.
            rect.position = new Vector3(Ui.ScreenWidth / 2f, Ui.ScreenHeight / 2f, 0f);
            root.AddComponent<Canvas>();
            var group = root.AddComponent<CanvasGroup>();
            // Alpha 0, no raycasts and no interaction make the tutorial start invisible and let
            // input pass through to the game.
            group.alpha = 0f;
            group.blocksRaycasts = false;
            group.interactable = false;
            var manager = root.AddComponent<TutorialManager>();
            var background = Ui.Full("TutorialBackground", root.transform);
            // The background dims the screen to 40% black and also carries the button the manager
            // gets as its background button.
            background.color = new Color(0f, 0f, 0f, 0.4f);
            Ui.Set(manager, "m_Background", background);
            Ui.Set(manager, "m_BackgroundButton", background.gameObject.AddComponent<Button>());
            Ui.Set(manager, "m_CanvasGroup", group);
            var messageSlot = Ui.Rect("TutorialMessage", root.transform, 0, 450, 900, 320).gameObject.AddComponent<TutorialMessageUISlot>();
            Ui.Set(messageSlot, "m_Background", messageSlot.gameObject.AddComponent<CanvasGroup>());
            Ui.Set(messageSlot, "m_Message", Ui.Text("TutorialMessageText", messageSlot.transform, "", 0, 0, 860, 300));
            Ui.Set(manager, "m_MessageUISlot", messageSlot);
            var gesture = Ui.Rect("TutorialGesture", root.transform, 0, 0, 10, 10).gameObject.AddComponent<TutorialGestureUISlot>();
            // The hand image is parented to the tutorial root, the gesture's parent, not to the
            // gesture rect itself. It starts 700 units below centre.
            Ui.Set(gesture, "m_Hand", Ui.Image("TutorialHand", gesture.transform.parent, 0, -700, 120, 120, false));
            Ui.Set(manager, "m_GestureUISlot", gesture);
            return manager;
        }
    }
}
