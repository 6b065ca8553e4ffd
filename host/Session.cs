/*
 * Runs the game without a renderer and reports what it shows. Start registers the scenes, sets the
 * screen, loads the boot scene and steps one frame; from then on everything advances by whole
 * engine steps through Frames. Run splits a command line into words and sends it to a tap, a
 * slider change, a drag, a pan or pinch, a wait or a text dump of the screen. Taps and drags first
 * find the object's screen point and ask Target what a press there would reach. They then send
 * pointer events in order, moving the touches and stepping frames between phases. ScreenText
 * prints panels, texts, buttons, sliders, board cards and hand cards, one line each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// The host's part: starts the game at the boot scene, steps frames of 1/60 s and turns the
    /// player's commands into input. The console program and the tests both drive the game here.
    /// </summary>
    public sealed class Session
    {
        /// <summary>
        /// Drags and gestures move in this many equal steps, one frame each, so a drag covers 1/12
        /// of its distance per frame.
        /// </summary>
        const int DragSteps = 12;
        /// <summary>
        /// Gestures are centred at half the screen width and 0.6 of its height, in pixels.
        /// </summary>
        static readonly Vector2 BoardPoint = new Vector2(Ui.ScreenWidth * 0.5f, Ui.ScreenHeight * 0.6f);
        /// <summary>
        /// Pinch scales this offset, so with factor 1.5 each finger ends 150 px from BoardPoint.
        /// </summary>
        static readonly Vector2 PinchHalf = new Vector2(100f, 0f);

        public static Session Start()
        {
            Scenes.RegisterAll();
            Engine.SetScreen(Ui.ScreenWidth, Ui.ScreenHeight, 320f);
            SceneManager.LoadScene(Scenes.Boot);
            var session = new Session();
            // One frame is stepped before returning, so the boot scene has run once before the
            // first command.
            session.Frames(1);
            return session;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Step();
        }

        public void Wait(float seconds)
        {
            // Seconds become frames at 60 per second, rounded, and never fewer than one: 0.25
            // gives 15 frames, 0.001 gives 1.
            Frames(Mathf.Max(1, (int)Math.Round(seconds * 60f)));
        }

        /// <summary>Runs one command line and returns what it has to say (empty when nothing).</summary>
        public string Run(string line)
        {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
            // gaps left by repeated spaces.
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return string.Empty;
            // Numbers parse with the invariant culture, so "0.5" reads the same on every machine;
            // a missing or non-numeric word throws to the caller.
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0].ToLowerInvariant())
            {
                case "click":
                case "tap": return Tap(Find(words[1]));
                case "slider": return SetSlider(Find(words[1]), F(2));
                case "drag":
                    // "drag name to X Y" ends at a screen point in pixels; "drag name X Y" ends at
                    // a board slot, with the numbers truncated, so 2.7 means slot 2.
                    if (words.Length == 5 && words[2] == "to") return Drag(Find(words[1]), new Vector2(F(3), F(4)));
                    return Drag(Find(words[1]), SlotScreenPoint((int)F(2), (int)F(3)));
                // One finger moves by the given pixels; two fingers 200 pixels apart spread by the factor.
                case "pan": return Gesture(t => new[] { BoardPoint + new Vector2(F(1), F(2)) * t });
                // Both fingers move apart symmetrically: with factor 2, at t = 1 each is 200 px
                // from BoardPoint, 400 px apart.
                case "pinch": return Gesture(t => new[] { BoardPoint - PinchHalf * Mathf.Lerp(1f, F(1), t), BoardPoint + PinchHalf * Mathf.Lerp(1f, F(1), t) });
                case "wait": Wait(F(1)); return string.Empty;
                case "print":
                case "screen": return ScreenText();
                // An unknown command is reported as text rather than thrown.
                default: return "unknown command: " + words[0];
            }
        }

        /// <summary>A GameObject by name among the active ones; "name#n" picks the n-th.</summary>
        public static GameObject Find(string name)
        {
            int index = 1;
            // The last '#' splits off the index, so "a#b#2" finds the second "a#b"; with hash > 0,
            // a leading '#' stays part of the name.
            int hash = name.LastIndexOf('#');
            if (hash > 0)
            {
                index = int.Parse(name.Substring(hash + 1), CultureInfo.InvariantCulture);
                name = name.Substring(0, hash);
            }
            // The n-th counts in Engine.Objects order; an index of 0 or less skips nothing and
            // gives the first match.
            var found = Engine.Objects().Where(go => go.name == name && go.activeInHierarchy).Skip(index - 1).FirstOrDefault();
            if (found == null) throw new ArgumentException("no active object named " + name + (hash > 0 ? "#" + index : ""));
            return found;
        }

        static Canvas CanvasOf(Transform transform)
        {
            // Walks up from the object itself to the nearest Canvas; world objects outside any
            // canvas get null.
            for (var t = transform; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null) return canvas;
            }
            return null;
        }

        /// <summary>Where an object is on the screen, in pixels.</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            var canvas = CanvasOf(go.transform);
            Vector3 world = go.transform.position;
            if (go.transform is RectTransform rect)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                // The midpoint of the bottom-left and top-right corners is the rect's centre
                // whatever its pivot.
                world = (corners[0] + corners[2]) * 0.5f;
            }
            // A canvas without a camera is treated as an overlay, whose world coordinates are
            // already screen pixels.
            if (canvas != null && canvas.worldCamera == null) return new Vector2(world.x, world.y);
            var camera = canvas != null ? canvas.worldCamera : Camera.main;
            return camera.WorldToScreenPoint(world);
        }

        static Vector2 SlotScreenPoint(int x, int y)
        {
            var board = GameBoard.instance;
            // The slot position is converted to world space through the board's parent transform
            // before projection.
            Vector3 world = board.transform.parent.TransformPoint(board.GetCardPosition(x, y));
            return Camera.main.WorldToScreenPoint(world);
        }

        /// <summary>The object a press at point lands on: UI on top first, else the given one.</summary>
        static GameObject Target(GameObject go, Vector2 point, StringBuilder report)
        {
            var hit = Engine.Raycast(point);
            if (hit == null)
            {
                // A world object takes a press only through an enabled Collider2D.
                var collider = go.GetComponent<Collider2D>();
                // && binds before ||, so any object under a canvas is accepted whether or not it
                // has a collider.
                if (CanvasOf(go.transform) != null || collider != null && collider.enabled) return go;
                report.Append("not hit: ").Append(go.name);
                return null;
            }
            // A hit on go or on one of its children takes the press itself, with no report.
            for (var t = hit.transform; t != null; t = t.parent)
                if (t.gameObject == go) return hit;
            // Anything else on top takes the press, as it would from a real finger, and the report
            // names it.
            report.Append("blocked by ").Append(hit.name);
            return hit;
        }

        string Tap(GameObject go)
        {
            var report = new StringBuilder();
            var point = ScreenPoint(go);
            var target = Target(go, point, report);
            if (target == null) return report.ToString();
            // The touch is held from down through up for two frames, then lifted with one more
            // frame so release handling finishes before the next command.
            Engine.SetTouches(point);
            Engine.Pointer(target, "down");
            Frames(2);
            Engine.Pointer(target, "up");
            Engine.Pointer(target, "click");
            Frames(1);
            Engine.SetTouches();
            Frames(1);
            return report.ToString();
        }

        static string SetSlider(GameObject go, float value)
        {
            // Setting value raises the slider's onValueChanged listeners; the single step lets
            // their effects show before the next command.
            go.GetComponent<Slider>().value = value;
            Engine.Step();
            return string.Empty;
        }

        string Drag(GameObject go, Vector2 to)
        {
            var report = new StringBuilder();
            var from = ScreenPoint(go);
            var target = Target(go, from, report);
            if (target == null) return report.ToString();
            Engine.SetTouches(from);
            Engine.Pointer(target, "down");
            // Down gets its own frame before beginDrag, as with a real press.
            Frames(1);
            Engine.Pointer(target, "beginDrag");
            for (int i = 1; i <= DragSteps; i++)
            {
                // Steps run from 1 to DragSteps, so the last one lands exactly on 'to'; the start
                // was already set at down.
                Engine.SetTouches(Vector2.Lerp(from, to, (float)i / DragSteps));
                Engine.Pointer(target, "drag");
                Frames(1);
            }
            Engine.Pointer(target, "up");
            Engine.Pointer(target, "endDrag");
            Frames(1);
            Engine.SetTouches();
            Frames(1);
            return report.ToString();
        }

        /// <summary>Fingers on the board above the hand, placed at t = 0 to 1 over the steps, then lifted.</summary>
        string Gesture(Func<float, Vector2[]> fingers)
        {
            // Steps include t = 0, giving 13 positions, so the fingers touch at their start before
            // moving.
            for (int i = 0; i <= DragSteps; i++)
            {
                Engine.SetTouches(fingers((float)i / DragSteps));
                Frames(1);
            }
            Engine.SetTouches();
            Frames(2);
            return string.Empty;
        }

        /// <summary>The renderer's stand-in: what the player would see, as text.</summary>
        public static string ScreenText()
        {
            var text = new StringBuilder();
            // The header gives the game time and the loaded scenes, then each item follows on its
            // own line.
            text.AppendFormat(CultureInfo.InvariantCulture, "-- screen at {0:0.00}s, scenes: {1}\n", Time.time, string.Join(", ", Engine.LoadedScenes()));
            // All sections read one snapshot of active objects, in Engine.Objects order.
            var live = Engine.Objects().Where(go => go.activeInHierarchy).ToList();
            foreach (var go in live)
            {
                var animator = go.GetComponent<Animator>();
                // Canvases and ScreenBehaviours objects count as panels, with the animator's
                // current state where there is one.
                if (go.GetComponent<Canvas>() != null || go.GetComponent<ScreenBehaviours>() != null)
                    text.Append("panel ").Append(go.name).Append(animator != null ? " [" + animator.CurrentState + "]" : "").Append('\n');
            }
            foreach (var go in live)
            {
                var label = go.GetComponent<Text>();
                var parent = go.transform.parent;
                // A Text named after its parent Button plus "Label" is left out here, because it
                // prints as that button's caption.
                bool buttonLabel = parent != null && parent.GetComponent<Button>() != null && go.name == parent.name + "Label";
                if (label != null && label.enabled && !string.IsNullOrEmpty(label.text) && !buttonLabel)
                    text.Append("text ").Append(go.name).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
                var button = go.GetComponent<Button>();
                if (button != null)
                {
                    var caption = go.transform.Find(go.name + "Label");
                    text.Append("button ").Append(go.name);
                    // The caption shows only while its own object is active.
                    if (caption != null && caption.gameObject.activeSelf) text.Append(" \"").Append(caption.GetComponent<Text>().text).Append('"');
                    text.Append(button.IsInteractable() ? "" : " (disabled)").Append('\n');
                }
                var slider = go.GetComponent<Slider>();
                if (slider != null)
                    text.AppendFormat(CultureInfo.InvariantCulture, "slider {0}: {1:0.###}\n", go.name, slider.value);
            }
            var board = GameBoard.instance;
            if (board != null)
            {
                // Rows are the outer loop, so board cards list row by row from y = 0.
                for (int y = 0; y < board.height; y++)
                    for (int x = 0; x < board.width; x++)
                    {
                        var card = board.GetCard(x, y);
                        if (card != null) text.AppendFormat("board ({0},{1}): {2} value {3} rotation {4}\n", x, y, card.name, card.value, card.rotation);
                    }
                // The hand comes from the first active object carrying MelveviaGame; without one,
                // no hand lines print.
                var game = live.Select(go => go.GetComponent<MelveviaGame>()).FirstOrDefault(g => g != null);
                var hand = game != null ? game.hand : null;
                if (hand != null && hand.cards != null)
                    for (int i = 0; i < hand.cards.Length; i++)
                    {
                        var card = hand.cards[i];
                        text.Append("hand ").Append(i).Append(": ");
                        // Empty slots print as "empty", and cards with m_CardLock set are marked
                        // locked.
                        text.Append(card == null ? "empty" : string.Format("{0} value {1} rotation {2}{3}", card.name, card.value, card.rotation, card.m_CardLock ? " locked" : "")).Append('\n');
                    }
            }
            return text.ToString();
        }
    }
}
