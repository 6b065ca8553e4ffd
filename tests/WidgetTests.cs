/*
 * Each test assembles its widget from fresh GameObjects, usually with Rect placing RectTransforms
 * under a parent, sets the widget's public fields, then advances time with Session.Frames or
 * Session.Wait. The checks compare positions, sprite names, field values or log text. Booting
 * first gives the widgets a running scene, EventSystem and SoundManager; one test uses
 * Session.Start and waits for the items shop instead. The upload test plays the server itself
 * through an HttpListener on localhost port 80, answering one request per expected reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GameHost;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>The widgets and utilities the code offers to its scenes, and the sound manager.</summary>
    public class WidgetTests
    {
        /// <summary>
        /// The parent is set with worldPositionStays false, so the anchoredPosition set afterwards
        /// is relative to that parent; a null parent leaves the object at the scene root, which the
        /// content test uses before AddItem.
        /// </summary>
        static RectTransform Rect(string name, Transform parent, float x, float y)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(x, y);
            return rect;
        }

        [Fact]
        public void SnapListsSettleOnTheNearestItemAndFollowTheirScrollbars() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            var root = new GameObject("Lists", typeof(RectTransform)).transform;
            var centre = Rect("Centre", root, 0, 0);
            RectTransform horizontal = Rect("HList", root, 0, 0), vertical = Rect("VList", root, 0, 0);
            // Five items 100 apart along each axis: x 0..400 in HList and y 0..400 in VList.
            for (int i = 0; i < 5; i++)
            {
                Rect("HItem" + i, horizontal, 100 * i, 0);
                Rect("VItem" + i, vertical, 0, 100 * i);
            }
            var h = root.gameObject.AddComponent<ScrollRectHSnap>();
            h.scroll_panel = horizontal;
            h.center = centre;
            var v = root.gameObject.AddComponent<ScrollRectVSnap>();
            v.scroll_panel = vertical;
            v.center = centre;
            Scrollbar hBar = new GameObject("HBar").AddComponent<Scrollbar>(), vBar = new GameObject("VBar").AddComponent<Scrollbar>();
            var hSnap = root.gameObject.AddComponent<ScrollbarSnap>();
            hSnap.scroll_h = h;
            hSnap.scroll_bar = hBar;
            var vSnap = root.gameObject.AddComponent<ScrollbarSnap>();
            vSnap.scroll_v = v;
            vSnap.scroll_bar = vBar;
            session.Frames(2);
            // After two frames the horizontal list counts its 5 items, starts at item 0, and its
            // scrollbar reads 0.
            Assert.Equal((5, 0, 0f), (h.item_len, h.current_item, hBar.value));

            // Dragged, the lists stay where the finger leaves them; released, each settles on the item
            // nearest the centre and its scrollbar shows that item.
            h.StartDrag();
            v.StartDrag();
            // The panels are moved directly during the drag; the lists must not pull them back
            // while the drag lasts.
            horizontal.anchoredPosition = new Vector2(-230, 0);
            vertical.anchoredPosition = new Vector2(0, -370);
            session.Frames(5);
            Assert.Equal(-230f, horizontal.anchoredPosition.x);
            h.EndDrag();
            v.EndDrag();
            session.Wait(2f);
            // Worked: panel x -230 puts item 2 (at 200) 30 from the centre, nearer than item 3 at
            // 70, so it snaps to -200 and its bar reads 2/4 = 0.5; panel y -370 puts item 4 30
            // away, giving -400 and 4/4 = 1.
            Assert.Equal((2, -200f, 0.5f), (h.current_item, MathF.Round(horizontal.anchoredPosition.x), hBar.value));
            Assert.Equal((4, -400f, 1f), (v.current_item, MathF.Round(vertical.anchoredPosition.y), vBar.value));

            // Moving a scrollbar sends its list towards the item at that value (0.3 of 4 rounds to 1).
            hBar.value = 1f;
            vBar.value = 0.3f;
            session.Frames(1);
            // One frame in, each list has only begun to move: the horizontal one from -200 towards
            // item 4, the vertical one from -400 towards item 1.
            Assert.True(horizontal.anchoredPosition.x < -220f);
            Assert.True(vertical.anchoredPosition.y > -380f);

            // Circular, an item more than half the list away moves to the other end once and stays.
            h.is_circular = v.is_circular = true;
            // Snapshot of all ten item positions, horizontal and vertical interleaved by index.
            Vector2[] Items() => Enumerable.Range(0, 5).SelectMany(i => new[] { horizontal, vertical }.Select(list => ((RectTransform)list.GetChild(i)).anchoredPosition)).ToArray();
            session.Wait(2f);
            var items = Items();
            session.Frames(1);
            // Equal snapshots a frame apart show the wrapped items have stopped moving.
            Assert.Equal(items, Items());
            // VItem0 now sits at 500, one spacing past VItem4 at 400.
            Assert.Equal(500f, ((RectTransform)vertical.GetChild(0)).anchoredPosition.y);
        });

        [Fact]
        public void ContentControllerAddsItemsUnderItsContentAndFindsThemById() => Isolated.Run(() =>
        {
            Play.Boot();
            var list = new GameObject("List", typeof(RectTransform));
            list.AddComponent<ScrollRect>().content = Rect("Content", list.transform, 300, 0);
            var controller = list.AddComponent<ScrollRectContentController>();
            Rect("Header", controller.ContenTransform, 0, 0);
            for (int i = 1; i <= 3; i++)
            {
                // Items are made without a parent; AddItem must put them under ContenTransform and
                // keep their anchored position, e.g. Item2 at (10, 2 × 20 = 40).
                var item = Rect("Item" + i, null, 10, 20 * i).gameObject.AddComponent<ScrollRectContentItem>();
                item.id = i;
                controller.AddItem(item);
            }
            var second = controller.FindItemById(2);
            Assert.Equal("Item2", second.name);
            Assert.Same(controller.ContenTransform, second.transform.parent);
            Assert.Equal(new Vector2(10, 40), ((RectTransform)second.transform).anchoredPosition);
            // Ids run 1..3 and Header is not an item, so looking up id 4 returns null.
            Assert.Null(controller.FindItemById(4));
        });

        [Fact]
        public void DeckPanelButtonTurnsOnWhenTheShopIsReadyEvenIfItWasHiddenThen() => Isolated.Run(() =>
        {
            var session = Session.Start();
            var panel = new GameObject("DeckPanel", typeof(Button), typeof(DeckPanel));
            // DontDestroyOnLoad keeps the panel alive through any scene load during the 5 s wait.
            UnityEngine.Object.DontDestroyOnLoad(panel);
            Assert.False(panel.GetComponent<Button>().IsInteractable());
            // The panel is inactive while the shop becomes ready; once reactivated, its button
            // must still be interactable.
            panel.SetActive(false);
            session.Wait(5f);
            Assert.True(Backend.ItemsShopService.IsServiceReady());
            panel.SetActive(true);
            Assert.True(panel.GetComponent<Button>().IsInteractable());
        });

        [Fact]
        public void ThrobberShowsEachSpriteForAQuarterOfItsPeriod() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            WaitingBackendResponseScreenBehaviours.Open(null);
            session.Frames(1);
            var image = Session.Find("Throbber").GetComponent<Image>();
            var shown = Enumerable.Range(0, 70).Select(_ => { session.Frames(1); return image.sprite.name; }).ToList();
            // Indices where the sprite name changes, plus 0; the first run is left out of the
            // length check because sampling began partway through it.
            var runs = shown.Select((name, i) => i == 0 || name != shown[i - 1] ? i : -1).Where(i => i >= 0).ToList();
            Assert.Equal(new[] { "throbber-0", "throbber-1", "throbber-2", "throbber-3", "throbber-0" }, runs.Select(i => shown[i]));
            // Gaps of 15 to 16 frames between changes mean a full cycle of four sprites takes
            // about 60 to 64 frames.
            Assert.All(new[] { 1, 2, 3 }, k => Assert.InRange(runs[k + 1] - runs[k], 15, 16));
        });

        [Fact]
        public void SidebarTabsOpenAfterThePressAnimationUnlessTheButtonWasDisabled() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            Assert.Equal(string.Empty, session.Run("click ProfileTabButton"));
            // Disabled right after the click returned; a second later no tab is open, so the tab
            // opens only if the button is still interactable when the press animation ends.
            Session.Find("ProfileTabButton").GetComponent<Button>().interactable = false;
            session.Wait(1f);
            Assert.Equal(SidebarUIController.NO_TAB, SidebarUIController.ActiveTabId);

            Assert.Equal(string.Empty, session.Run("click NotificationsTabButton"));
            // Opening waits: there is no tab at once, tab 1 after 0.3 s, and a second later its
            // content holds five ScrollRectContentItem children.
            Assert.Equal(SidebarUIController.NO_TAB, SidebarUIController.ActiveTabId);
            session.Wait(0.3f);
            Assert.Equal(1, SidebarUIController.ActiveTabId);
            session.Wait(1f);
            var content = Session.Find("NotificationsContent").transform;
            Assert.Equal(5, content.childCount);
            Assert.All(Enumerable.Range(0, 5), i => Assert.NotNull(content.GetChild(i).GetComponent<ScrollRectContentItem>()));

            // With one tab open, another tab's button switches the open sidebar to its panel.
            Session.Find("ProfileTabButton").GetComponent<Button>().interactable = true;
            // With ProfileTabButton enabled again, pressing it while Notifications is open shows
            // tab 0 and the sidebar stays shown.
            session.Click("ProfileTabButton", 1f);
            Assert.Equal(0, SidebarUIController.ActiveTabId);
            Assert.True(SidebarUIController.IsShown());
            Assert.True(Session.Find("ProfileTitle").activeInHierarchy);
        });

        [Fact]
        public void DragThresholdGrowsWithScreenDensityButNeverShrinks() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            // 12 after boot at the default screen.
            Assert.Equal(12, EventSystem.current.pixelDragThreshold);
            foreach (var (dpi, threshold) in new[] { (640f, 24), (100f, 3) })
            {
                // Each round sets a new screen density before adding a fresh DragCorrector, whose
                // drag_th is checked after one frame.
                Engine.SetScreen(1080, 1920, dpi);
                var corrector = new GameObject("Corrector").AddComponent<DragCorrector>();
                session.Frames(1);
                // 640 dpi gives 24 and 100 dpi gives 3 in drag_th, yet the EventSystem keeps 24
                // afterwards, so the lower value is not applied.
                Assert.Equal(threshold, corrector.drag_th);
            }
            Assert.Equal(24, EventSystem.current.pixelDragThreshold);
        });

        [Fact]
        public void TextureDividerCutsTheSourceIntoAnEightByEightGrid() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            var root = new GameObject("SpritesRoot").transform;
            // 1024 / 8 gives 128-pixel cells, 64 in all.
            var source = new Texture2D(1024, 1024);
            new GameObject("Divider").AddComponent<TextureDivider>().source = source;
            session.Frames(1);
            Assert.Equal(64, root.childCount);
            // Child 29 = 3 × 8 + 5, so children run column by column: column 3, row 5 covers
            // pixels (384, 640) = (3 × 128, 5 × 128) and sits at (6, 10), two units per cell.
            var cell = root.GetChild(3 * 8 + 5);
            var sprite = cell.GetComponent<SpriteRenderer>().sprite;
            Assert.Equal(new Vector3(6f, 10f, 0f), cell.position);
            Assert.Equal(new UnityEngine.Rect(384, 640, 128, 128), sprite.rect);
            // The sprite cuts into the source texture itself, not into another texture.
            Assert.Same(source, sprite.texture);
        });

        [Fact]
        public void ScreenshotUploadPostsThePngAndLogsTheAnswer() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:80/cgi-bin/");
            listener.Start();
            foreach (var (status, logged) in new[] { (500, "500 Internal Server Error"), (200, "Finished Uploading Screenshot") })
            {
                // The listener waits for the request before the uploader is created, so its POST
                // is caught.
                var request = listener.GetContextAsync();
                new GameObject("Uploader").AddComponent<PNGUploader>();
                var deadline = DateTime.UtcNow.AddSeconds(10);
                // Frames advance the game while Thread.Sleep gives the listener a moment; the 10 s
                // deadline covers both this wait and the log wait below.
                while (!request.IsCompleted && DateTime.UtcNow < deadline) { session.Frames(1); Thread.Sleep(1); }
                Assert.True(request.IsCompleted, "no upload arrived");
                var context = request.Result;
                Assert.Equal("POST", context.Request.HttpMethod);
                Assert.Equal("/cgi-bin/env.cgi?post", context.Request.Url.PathAndQuery);
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var bytes = body.ToArray();
                // Latin-1 maps each byte to one char, so string indices equal byte offsets into
                // bytes.
                var text = Encoding.Latin1.GetString(bytes);
                Assert.Contains("frameCount", text);
                // A PNG starts with byte 0x89 followed by "PNG"; the image must come after the
                // fileUpload field name in the body.
                int png = text.IndexOf("\u0089PNG", StringComparison.Ordinal);
                Assert.True(png > text.IndexOf("fileUpload", StringComparison.Ordinal));
                int Word(int at) => (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];
                // Width and height are big-endian 32-bit words at offsets 16 and 20: 8 signature
                // bytes, then the IHDR chunk's 4-byte length and 4-byte type. Expected 1080 by
                // 1920.
                Assert.Equal((1080, 1920), (Word(png + 16), Word(png + 20)));
                // The first round answers 500 and the second 200; each must show up in the log as
                // its own message.
                context.Response.StatusCode = status;
                context.Response.Close();
                while (!Isolated.Log.Contains(logged) && DateTime.UtcNow < deadline) { session.Frames(1); Thread.Sleep(1); }
                Assert.Contains(logged, Isolated.Log);
            }
        });

        [Fact]
        public void SoundVolumesAreStoredInDecibelsAndAppliedToTheMixers() => Isolated.Run(() =>
        {
            // Stored before boot; the sfx mixer already holds -12 after Play.Boot.
            PlayerPrefs.SetFloat(SoundManager.SFX, -12f);
            Play.Boot();
            var mixer = SoundManager.instance.soundMixerGroup.audioMixer;
            var sfxMixer = SoundManager.instance.sfxMixerGroup.audioMixer;
            Assert.Equal(0f, SoundManager.GetSound());
            Assert.True(sfxMixer.GetFloat(SoundManager.SFX, out float applied) && applied == -12f);

            // Volume to dB is 20·log10(v): 0.1 gives -20 and 0.5 gives -6.0206; the last argument
            // is the number of decimal places compared.
            Assert.Equal(-20f, SoundManager.ConvertFromVolumeToDb(0.1f), 4);
            Assert.Equal(-6.0206f, SoundManager.ConvertFromVolumeToDb(0.5f), 3);
            Assert.Equal(1f, SoundManager.ConvertFromDbToVolume(SoundManager.SOUND_MAX_DB));
            Assert.Equal(0.0001f, SoundManager.ConvertFromDbToVolume(SoundManager.SOUND_MIN_DB), 6);
            SoundManager.SetSound(-20f);
            SoundManager.SetVoices(-40f);
            // SetSound stores its value under SOUND in PlayerPrefs and sets the main mixer;
            // SetVoices goes to the sfx group's mixer under VOICES.
            Assert.Equal((-20f, -40f), (PlayerPrefs.GetFloat(SoundManager.SOUND, 0f), SoundManager.GetVoices()));
            Assert.True(mixer.GetFloat(SoundManager.SOUND, out applied) && applied == -20f);
            Assert.True(sfxMixer.GetFloat(SoundManager.VOICES, out applied) && applied == -40f);
        });

        [Fact]
        public void MenuMusicFadesInAndStopsWithAFadeOut() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            var music = Session.Find("MusicSound").GetComponent<AudioSource>();
            Assert.NotNull(music.GetComponent<SoundFadeInEffect>());
            float before = music.volume;
            session.Wait(1f);
            // The fade-in adds about 0.2 per second; after 6 s the volume is 1 and the effect
            // component is gone.
            Assert.Equal(before + 0.2f, music.volume, 2);
            session.Wait(5f);
            Assert.Equal(1f, music.volume);
            Assert.Null(music.GetComponent<SoundFadeInEffect>());
            Assert.True(music.isPlaying && music.loop);

            Play.Find<MainMenuController>().StopBackgroundMusic();
            session.Wait(0.5f);
            // The fade-out leaves about 0.5 after 0.5 s, and by 1.1 s the MusicSound object no
            // longer exists.
            Assert.Equal(0.5f, music.volume, 1);
            session.Wait(0.6f);
            Assert.DoesNotContain(Engine.Objects(), go => go.name == "MusicSound");
        });
    }
}
