/*
 * Drives the main menu the way a player does and checks what each action leaves behind. Each test
 * runs inside Isolated.Run and boots through Session.Start, or Play.Boot when the backend must be
 * Ready. It then presses named objects with Click, whose wait is in simulated seconds, and reads
 * the result from UI texts, the loaded scenes, PlayerPrefs, the log and the backend's user info.
 * The environment variables GAMESPARKS_UNREACHABLE and FACEBOOK_LOGIN_CANCEL steer the backend and
 * the login while a test runs, and Isolated.Run clears them afterwards. Slot, Active, Answer and
 * BuyDeck share the market's slot names and the floating message's object names.
 */
using System;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>The player's jobs on the main menu, its panels and shops.</summary>
    public class MenuTests
    {
        /// <summary>
        /// PlayerPrefs key that holds the id of the selected deck; the deck tests read it to see
        /// which deck the shop made current.
        /// </summary>
        const string SelectedDeck = "melvevia4.player.selectedDeck";

        /// <summary>
        /// n is the slot's place on the current market page, not the item's place in the whole
        /// list, so after MarketNextPageButton Slot(1) shows the fourth item.
        /// </summary>
        static MarketItemUISlot Slot(int n) => Session.Find("MarketItem" + n).GetComponent<MarketItemUISlot>();

        /// <summary>
        /// Looks through every engine object, so an inactive object with the same name does not
        /// count; true as soon as any object of that name is active in the hierarchy.
        /// </summary>
        static bool Active(string name) => Engine.Objects().Any(go => go.name == name && go.activeInHierarchy);

        /// <summary>The floating message's title and text, then its OK button pressed.</summary>
        static string Answer(Session session)
        {
            // The content is read only while it is active, because a message shown without text
            // hides it; the result is then "Title | " with nothing after the bar.
            string shown = Play.Text("MessageTitle") + " | " + (Active("MessageContent") ? Play.Text("MessageContent") : "");
            // Pressing OK closes the message, and the 2 s wait lets it close before the caller's
            // next step.
            session.Click("MessageOkButton", 2f);
            return shown;
        }

        /// <summary>Buys the deck of a deck shop slot: the confirmation, then the outcome's message.</summary>
        static string BuyDeck(Session session, int slot)
        {
            // The 1 s wait lets the confirmation appear; its OK button must repeat the slot's
            // price, which shows that the player confirms the amount they saw.
            session.Click("ItemActionButton" + slot, 1f);
            Assert.Equal("Buy deck", Play.Text("MessageTitle"));
            Assert.Equal(Slot(slot).actionButtonText.text, Play.Text("MessageOkButtonText"));
            // The 3 s wait after confirming covers the backend round trip and the outcome message,
            // which Answer then reads and closes.
            session.Click("MessageOkButton", 3f);
            return Answer(session);
        }

        [Fact]
        public void UnreachableBackendShowsRetryAndATapReconnectsOnceReachable() => Isolated.Run(() =>
        {
            // Set before Session.Start, so the first authentication fails and after 5 s the
            // backend is in Error, the diamonds counter reads "Contacting" and the decks market
            // stays locked.
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", "1");
            var session = Session.Start();
            session.Wait(5f);
            var animator = Session.Find("BackendState").GetComponent<Animator>();
            Assert.Equal(Backend.State.Error, Backend.CurrentState);
            Assert.Equal("Retry", animator.CurrentState);
            Assert.Equal("Contacting", Play.Text("DiamondsText"));
            Assert.False(Session.Find("DecksMarketButton").GetComponent<Button>().IsInteractable());

            // Still unreachable: the retry fails again, and the button waits for the Retry state.
            session.Click("BackendStateButton", 0.3f);
            Assert.Equal("Error", animator.CurrentState);
            Assert.False(Session.Find("BackendStateButton").GetComponent<Button>().IsInteractable());
            session.Click("BackendStateButton", 1f);
            // Split returns one more piece than there are matches, hence the minus one: two
            // failure lines give three pieces.
            Assert.Equal(2, Isolated.Log.Split("Failed to device authenticate").Length - 1);

            // With the variable cleared, the next retry connects, the counter shows the player's
            // 500 diamonds and the decks market unlocks.
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", null);
            session.Click("BackendStateButton", 1f);
            Assert.Equal(Backend.State.Ready, Backend.CurrentState);
            Assert.Equal("Ready", animator.CurrentState);
            Assert.Equal("500", Play.Text("DiamondsText"));
            Assert.True(Session.Find("DecksMarketButton").GetComponent<Button>().IsInteractable());
        });

        [Fact]
        public void TutorialPromptYesPlaysTheTutorialThroughTheLoadingScreen() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.Click("PlayButton", 1f);
            // The tutorial prompt is loaded on top of the main screen, and LoadedScenes lists the
            // scenes in that order.
            Assert.Equal(new[] { "MainScreen-2.0", "TutorialConfirmation" }, Engine.LoadedScenes());
            session.Click("TutorialYesButton", 3f);
            // The log line proves the switch went through the Loading scene, after which the
            // gameplay scene is the only scene left.
            Assert.Contains("=== FROM Loading TO ==>> GamePlay-2.0", Isolated.Log);
            Assert.Equal(new[] { "GamePlay-2.0" }, Engine.LoadedScenes());
            Assert.NotNull(Play.Find<TutorialManager>());
            Assert.Equal(1, PlayerPrefs.GetInt("melvevia4.player.playetutorial"));
        });

        [Fact]
        public void TutorialPromptNoOpensThePreGamePanelAndIsNotAskedAgain() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.Click("PlayButton", 1f);
            // Answering No loads the pre-game panel on top of the main screen instead of starting
            // a game.
            session.Click("TutorialNoButton", 1.5f);
            Assert.Equal(new[] { "MainScreen-2.0", "PreGame-2.0" }, Engine.LoadedScenes());
            session.Click("PreGameCloseButton", 1f);
            Assert.Equal(new[] { "MainScreen-2.0" }, Engine.LoadedScenes());

            // The second Play opens the pre-game panel directly, with no tutorial prompt in
            // between.
            session.Click("PlayButton", 1f);
            Assert.Equal(new[] { "MainScreen-2.0", "PreGame-2.0" }, Engine.LoadedScenes());
            session.Click("PreGamePlayButton", 4f);
            Assert.Equal(MelveviaGame.GameState.PLAY, Play.Game.state);
            Assert.Null(Play.Find<TutorialManager>());
        });

        [Fact]
        public void PreGameBoostsAreRefundedWhenRemovedAndChargedWhenPlayIsPressed() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.OpenPreGame();
            Assert.Equal("Ilumina", Play.Text("BoostName"));
            Assert.Equal("20", Play.Text("BoostPrice"));
            // Worked prices: 500 minus Ilumina's 20 is 480, minus Best Play's 40 is 440, and
            // removing Ilumina from slot 1 refunds 20, giving 460.
            session.Click("SelectBoostButton");
            Assert.Equal("480", Play.Text("PreGameDiamondsText"));
            Assert.Equal("Best Play", Play.Text("BoostName"));
            session.Click("SelectBoostButton");
            Assert.Equal("440", Play.Text("PreGameDiamondsText"));
            session.Click("SelectedBoost1");
            Assert.Equal("460", Play.Text("PreGameDiamondsText"));
            Assert.False(BoostManager.IsSelected(BoostType.ILUMINA));
            Assert.True(BoostManager.IsSelected(BoostType.BEST_PLAY));
            // The backend still holds 500: the panel only shows the cost, and nothing is charged
            // before Play.
            Assert.Equal(500, Backend.UserInfoService.userInfo.numDiamonds);

            session.Click("PreGamePlayButton", 4f);
            Assert.Equal(MelveviaGame.GameState.PLAY, Play.Game.state);
            Assert.Equal(460, Backend.UserInfoService.userInfo.numDiamonds);
            // Zeroing the local value and reloading shows that the backend itself saved 460, not
            // just the local copy.
            Backend.UserInfoService.userInfo.numDiamonds = 0;
            Backend.UserInfoService.LoadItems();
            session.Frames(3);
            Assert.Equal(460, Backend.UserInfoService.userInfo.numDiamonds);
        });

        [Fact]
        public void DeckShopBuysUsesAndRefusesDecksWithItsMessages() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.Click("DecksMarketButton", 2f);
            // Deck 0 on slot 1 is in use, and the next two decks cost 150 and 250.
            Assert.Equal("in use", Slot(1).actionButtonAlternativeText.text);
            Assert.Equal(new[] { "150", "250" }, new[] { Slot(2).actionButtonText.text, Slot(3).actionButtonText.text });

            // Success: charged at once, selected only once the message is closed.
            session.Click("MarketNextPageButton");
            session.Click("ItemActionButton1", 1f);
            session.Click("MessageOkButton", 3f);
            Assert.Equal("Purchase succeded! | Have fun with your\nnew deck!", Play.Text("MessageTitle") + " | " + Play.Text("MessageContent"));
            // The deck is paid for (500 down to 100), but the selection still reads 0 until the
            // player closes the success message.
            Assert.Equal(0, PlayerPrefs.GetInt(SelectedDeck));
            session.Click("MessageOkButton", 2f);
            Assert.Equal(3, PlayerPrefs.GetInt(SelectedDeck));
            Assert.Equal("in use", Slot(1).actionButtonAlternativeText.text);
            Assert.Contains(3, Backend.UserInfoService.userInfo.decks);
            Assert.True(DeckManager.IsDeckLoaded(3));
            Assert.Equal("100", Play.Text("MarketDiamondsText"));
            Assert.Equal("100", Play.Text("DiamondsText"));

            session.Click("MarketPreviousPageButton");
            // Slot 3 on the first page is deck 2 at 250, more than the 100 left, so the shop
            // refuses it without charging.
            Assert.Equal("Not enough diamonds! | Not enough diamonds\nto buy this deck.", BuyDeck(session, 3));
            Assert.DoesNotContain(2, Backend.UserInfoService.userInfo.decks);
            Assert.Equal("100", Play.Text("MarketDiamondsText"));

            // Use: another owned deck becomes the selected one.
            Assert.Equal("use", Slot(1).actionButtonAlternativeText.text);
            // On the first page slot 1 is deck 0 again, offered as "use" because deck 3 is
            // selected; pressing it selects deck 0 at once, with no message.
            session.Click("ItemActionButton1");
            Assert.Equal(0, PlayerPrefs.GetInt(SelectedDeck));
            Assert.Equal("in use", Slot(1).actionButtonAlternativeText.text);

            // The local list out of date (deck bought elsewhere): the backend refuses a second purchase.
            Backend.UserInfoService.userInfo.decks.Remove(3);
            // With deck 3 missing from the local list, the shop offers it again; the backend
            // refuses the purchase and keeps the 100 diamonds.
            session.Click("MarketNextPageButton");
            Assert.Equal("Deck already purchased! | You already have\nthis Deck.", BuyDeck(session, 1));
            Assert.Equal(100, Backend.UserInfoService.userInfo.numDiamonds);
            Backend.UserInfoService.LoadItems();
            session.Frames(3);
            Assert.Equal(100, Backend.UserInfoService.userInfo.numDiamonds);
            // Reloading from the backend brings back the real list, decks 0 and 3.
            Assert.Equal(new[] { 0, 3 }, Backend.UserInfoService.userInfo.decks.OrderBy(id => id));
        });

        [Fact]
        public void DiamondsShopListsEveryProductWithItsStorePriceAcrossPages() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.Click("DiamondsMarketButton", 2f);
            // Joins a slot's description and its price, the way the shop shows them.
            string Listed(int n) => Slot(n).description.text + " " + Slot(n).actionButtonText.text;
            Assert.Equal(new[] { "Handful of diamonds $0.99", "Pouch of diamonds $4.99", "Chest of diamonds $9.99" }, new[] { Listed(1), Listed(2), Listed(3) });
            // The first page has no previous button.
            Assert.False(Active("MarketPreviousPageButton"));

            session.Click("MarketNextPageButton");
            Assert.Equal("Vault of diamonds $19.99", Listed(1));
            // Four products at three per page leave one on the second page, so slots 2 and 3 and
            // the next button are hidden there.
            Assert.False(Active("MarketItem2") || Active("MarketItem3") || Active("MarketNextPageButton"));

            session.Click("MarketPreviousPageButton");
            Assert.Equal("Chest of diamonds $9.99", Listed(3));
            Assert.True(Active("MarketNextPageButton"));
            Assert.False(Active("MarketPreviousPageButton"));
        });

        [Fact]
        public void DiamondsShopPurchaseFailsUnpaidAndAddsTheDiamondsWhenPaid() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.Click("DiamondsMarketButton", 2f);
            // By default the store declines the payment, so no diamonds are added.
            session.Click("ItemActionButton2", 3f);
            Assert.Equal("Payment declined! | No money was taken\nfrom your account.", Answer(session));
            Assert.Equal("500", Play.Text("MarketDiamondsText"));
            Assert.Equal(500, Backend.UserInfoService.userInfo.numDiamonds);

            // Only the next purchase is paid: the 550 diamonds it adds bring 500 to 1050, and the
            // reload proves the backend stored them.
            StandInStore.CompleteNextPurchase();
            session.Click("ItemActionButton2", 3f);
            Assert.Equal("Purchase succeded! | Have fun with your\npurchase!", Answer(session));
            Assert.Equal("1050", Play.Text("MarketDiamondsText"));
            Backend.UserInfoService.userInfo.numDiamonds = 0;
            Backend.UserInfoService.LoadItems();
            session.Frames(3);
            Assert.Equal(1050, Backend.UserInfoService.userInfo.numDiamonds);

            // The paid purchase was confirmed to the store once saved: the next one is not held up.
            session.Click("ItemActionButton2", 3f);
            Assert.Equal("Payment declined! | No money was taken\nfrom your account.", Answer(session));

            // A store failure reason the shop does not list (a duplicate transaction, say) gets the
            // general message, and the shop comes back.
            typeof(DiamondsMarketBehaviour).GetMethod("OnPurchaseFails", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Play.Find<DiamondsMarketBehaviour>(), new object[] { null, "duplicate", Backend.PurchaseService.ErrorType.PurchaseFailedToBeCompleted, (PurchaseFailureReason)99 });
            // The 3 s wait lets the failure message appear; after it is closed, the screen text
            // must show the buy-diamonds panel again.
            session.Wait(3f);
            Assert.Equal("Purchase failed! | No money was taken\nfrom your account.", Answer(session));
            Assert.Contains("panel BuyDiamonds [Shown]", Session.ScreenText());
        });

        [Fact]
        public void SettingsStoreAndApplyVolumesAndOfferTheTutorial() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            session.Click("SettingsButton", 2f);
            // The music slider starts full; assertions compare to three decimal places.
            Assert.Equal(1f, Session.Find("MusicVolumeSlider").GetComponent<Slider>().value, 3);
            // The slider command sets a value directly instead of pressing, so its result is not
            // checked like a click's.
            session.Run("slider MusicVolumeSlider 0.5");
            session.Run("slider SfxVolumeSlider 0.1");
            session.Run("slider VoicesVolumeSlider 0.01");
            float Mixer(UnityEngine.Audio.AudioMixerGroup group, string name)
            {
                Assert.True(group.audioMixer.GetFloat(name, out float value));
                return value;
            }
            // Volumes are stored as 20·log10 of the slider value: 0.5 gives -6.02, 0.1 gives -20
            // and 0.01 gives -40; the default of 1 applies only if the key is missing.
            Assert.Equal(-6.02f, PlayerPrefs.GetFloat(SoundManager.SOUND, 1f), 2);
            Assert.Equal(-20f, PlayerPrefs.GetFloat(SoundManager.SFX, 1f), 2);
            Assert.Equal(-40f, PlayerPrefs.GetFloat(SoundManager.VOICES, 1f), 2);
            Assert.Equal(-6.02f, Mixer(SoundManager.instance.soundMixerGroup, SoundManager.SOUND), 2);
            Assert.Equal(-20f, Mixer(SoundManager.instance.sfxMixerGroup, SoundManager.SFX), 2);
            Assert.Equal(-40f, Mixer(SoundManager.instance.sfxMixerGroup, SoundManager.VOICES), 2);

            // Opened again, the panel shows the stored volumes.
            session.Click("SettingsCloseButton", 2f);
            session.Click("SettingsButton", 2f);
            // Reopened, the sliders turn the stored decibels back into 0.5 and 0.1.
            Assert.Equal(0.5f, Session.Find("MusicVolumeSlider").GetComponent<Slider>().value, 3);
            Assert.Equal(0.1f, Session.Find("SfxVolumeSlider").GetComponent<Slider>().value, 3);

            session.Click("PlayTutorialButton", 3f);
            Assert.Contains("=== FROM Loading TO ==>> GamePlay-2.0", Isolated.Log);
            Assert.NotNull(Play.Find<TutorialManager>());
        });

        [Fact]
        public void FacebookLoginSwapsTheButtonsAndFillsTheProfileAndLogoutOrCancelUndoIt() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            // Set after boot, so only the login is cancelled; the profile keeps the default name
            // "Player".
            Environment.SetEnvironmentVariable("FACEBOOK_LOGIN_CANCEL", "1");
            session.Click("FacebookConnectButton", 2f);
            Assert.True(Active("FacebookConnectButton"));
            Assert.False(Active("FacebookDisconnectButton") || FacebookController.IsLoggedIn);
            Assert.Equal("Player", Backend.UserInfoService.userInfo.firstName);

            Environment.SetEnvironmentVariable("FACEBOOK_LOGIN_CANCEL", null);
            session.Click("FacebookConnectButton", 2f);
            Assert.True(Active("FacebookDisconnectButton"));
            Assert.False(Active("FacebookConnectButton"));
            var user = Backend.UserInfoService.userInfo;
            // The name comes from Facebook, asked once the backend has connected with the token.
            Assert.Equal("Alex Rivera", user.firstName + " " + user.lastName);
            Assert.Equal(Backend.State.Ready, Backend.CurrentState);
            Assert.DoesNotContain("Failed to facebook authenticate", Isolated.Log);
            // The downloaded photo is 128 pixels wide; the profile picture uses that same sprite
            // object, and it is cached under its url.
            Assert.Equal(128, user.photo.texture.width);
            Assert.Same(user.photo, Session.Find("ProfilePicture").GetComponent<Image>().sprite);
            Assert.True(CachedContent.IsSpriteCached(user.photoUrl));

            session.Click("FacebookDisconnectButton", 2f);
            Assert.True(Active("FacebookConnectButton"));
            Assert.False(Active("FacebookDisconnectButton") || FacebookController.IsLoggedIn);
            Assert.Equal("Player", Backend.UserInfoService.userInfo.firstName);

            // The open profile tab's Login button lies over the menu.
            session.Click("ProfileTabButton", 1f);
            session.Click("SidebarLoginButton", 2f);
            Assert.True(Active("FacebookDisconnectButton") && FacebookController.IsLoggedIn);
        });

        [Fact]
        public void DecksFallBackToTheFreeDeckUntilOwnedLoadedAndReady() => Isolated.Run(() =>
        {
            // Deck 1 is stored as selected, but the backend is unreachable, so only the free deck
            // 0 is loaded and it is the one returned as selected.
            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", "1");
            PlayerPrefs.SetInt(SelectedDeck, 1);
            var session = Session.Start();
            session.Wait(5f);
            Assert.True(DeckManager.IsDeckLoaded(0));
            Assert.Equal(0, DeckManager.GetSelectedDeck().deckId);

            Environment.SetEnvironmentVariable("GAMESPARKS_UNREACHABLE", null);
            session.Click("BackendStateButton", 1f);
            Assert.Equal(Backend.State.Ready, Backend.CurrentState);
            // A purchase alone does not load the deck: two frames later GetDeck(1) still returns
            // deck 0 and logs a warning, until LoadItems brings deck 1 in.
            Backend.ItemsShopService.BuyDeck(1);
            session.Frames(2);
            Assert.Equal(0, DeckManager.GetDeck(1).deckId);
            Assert.Contains("[warning] [DeckManager] Deck not found: 1", Isolated.Log);
            Backend.UserInfoService.LoadItems();
            session.Frames(5);
            Assert.Equal(1, DeckManager.GetDeck(1).deckId);
            Assert.Equal(1, DeckManager.GetSelectedDeck().deckId);
            // Authenticating again drops the loaded deck for a moment, so GetDeck(1) falls back to
            // deck 0 until the items reload a few frames later.
            Backend.Authenticate();
            Assert.Equal(0, DeckManager.GetDeck(1).deckId);
            session.Frames(3);
            Assert.Equal(1, DeckManager.GetDeck(1).deckId);

            // A selected deck the player does not own goes back to deck 0 in the shop.
            PlayerPrefs.SetInt(SelectedDeck, 2);
            // Opening the shop puts an unowned selection (deck 2) back to deck 0.
            session.Click("DecksMarketButton", 2f);
            Assert.Equal(0, PlayerPrefs.GetInt(SelectedDeck));
            Assert.Equal("in use", Slot(1).actionButtonAlternativeText.text);
            // Slot 2 on the first page is now the owned deck 1; using it makes the next game's
            // board take deck 1's background.
            session.Click("ItemActionButton2");
            session.Click("MarketCloseButton", 2f);
            session.StartGame();
            Assert.Equal("deck1_board_background", GameBoard.instance.GetComponent<MeshRenderer>().material.mainTexture.name);
        });

        [Fact]
        public void FloatingMessageAndWaitingScreenOpenCloseAndCallBack() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            var answers = new System.Collections.Generic.List<bool>();
            // onEndAction receives false when the message is closed with its close button and true
            // when OK is pressed, so the two messages leave false, then true.
            FloatingMessage.Show(new FloatingMessageParams { title = "Title", message = "Text", buttonMessage = "Fine", onEndAction = answers.Add });
            session.Wait(1f);
            Assert.True(FloatingMessage.IsShown());
            Assert.Equal("Title | Text | Fine", Play.Text("MessageTitle") + " | " + Play.Text("MessageContent") + " | " + Play.Text("MessageOkButtonText"));
            // No image or icon was given, so both stay hidden.
            Assert.False(Active("MessageImage") || Active("MessageOkButtonIcon"));
            FloatingMessage.UpdateMessageText("Other");
            // Passing false hides the OK button, which leaves the close button as the only way
            // out.
            FloatingMessage.UpdateMessageButton(false);
            Assert.Equal("Other", Play.Text("MessageContent"));
            Assert.False(Active("MessageOkButton"));
            session.Click("MessageCloseButton", 1f);
            Assert.False(FloatingMessage.IsShown());
            Assert.DoesNotContain("FloatingMessage-2.0", Engine.LoadedScenes());

            // Without a message text the content is hidden, but hasButtonMessage keeps the OK
            // button.
            FloatingMessage.Show(new FloatingMessageParams { title = "Again", hasButtonMessage = true, onEndAction = answers.Add });
            session.Wait(1f);
            Assert.False(Active("MessageContent"));
            session.Click("MessageOkButton", 1f);
            Assert.Equal(new[] { false, true }, answers);

            // The waiting screen calls back once opened and once closed, each when its animation
            // (0.3 s) ends, then unloads.
            var calls = new System.Collections.Generic.List<string>();
            // Worked timing: two frames load the scene; 0.2 s later the callback has not run, and
            // 0.15 s after that, past the 0.3 s animation, it has.
            WaitingBackendResponseScreenBehaviours.Open(() => calls.Add("open"));
            session.Frames(2);
            Assert.Contains("WaitingBackendResponse", Engine.LoadedScenes());
            session.Wait(0.2f);
            Assert.Empty(calls);
            session.Wait(0.15f);
            Assert.Equal(new[] { "open" }, calls);
            session.Wait(1f);
            // Closing follows the same timing: nothing at 0.25 s, the callback by 0.35 s, and the
            // scene is gone one frame later.
            WaitingBackendResponseScreenBehaviours.RequestClose(() => calls.Add("closed"));
            session.Wait(0.25f);
            Assert.Single(calls);
            session.Wait(0.1f);
            Assert.Equal(new[] { "open", "closed" }, calls);
            session.Frames(1);
            Assert.DoesNotContain("WaitingBackendResponse", Engine.LoadedScenes());
            // With the screen no longer open, the callback has already run when RequestClose
            // returns, with no frame stepped.
            WaitingBackendResponseScreenBehaviours.RequestClose(() => calls.Add("not open"));
            Assert.Equal("not open", calls.Last());
        });
    }
}
