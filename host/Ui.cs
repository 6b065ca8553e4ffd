/*
 * Builds the game's scene objects in code instead of loading them from scene files. Base helpers
 * create a GameObject under a parent and size a RectTransform in pixels around the parent's
 * centre. The image, text, button and slider builders stack on those helpers, each adding its
 * component and giving it placeholder art named after the object. Canvases are scaled from a
 * reference height to the fixed 1080 by 1920 screen, and animator state tables are written as
 * short strings that are parsed here. Art supplies placeholder sprites, clips and mixer groups,
 * and every group hangs off one shared mixer.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Small helpers the scene builders use to lay out objects the way the scene files would.
    /// UI positions are in pixels relative to the parent's centre.
    /// </summary>
    static class Ui
    {
        /// <summary>The device screen in pixels; canvases lay out in their own reference units.</summary>
        public const int ScreenWidth = 1080, ScreenHeight = 1920;
        /// <summary>Reference height of the menu canvases (the gameplay ones use the screen's).</summary>
        public const float MenuHeight = 1280f;

        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            // The components are added when the object is built, so Rect can cast transform to
            // RectTransform right away.
            var go = new GameObject(name, components);
            // Passing false keeps the new object's identity local transform relative to the
            // parent, so positions set afterwards are local ones.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Sets a serialized field (public or private) the way the scene file would.</summary>
        public static void Set(object target, string field, object value)
        {
            // The walk climbs base types because DeclaredOnly only finds fields on the type it is
            // asked about. That lets a private field declared in a base class be set.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(target, value); return; }
            }
            // No type in the chain declares the field.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        /// <summary>An overlay canvas scaled from referenceHeight units to the screen's pixels.</summary>
        public static Canvas Canvas(string name, float referenceHeight = MenuHeight)
        {
            var go = Go(name, null, typeof(RectTransform));
            var canvas = go.AddComponent<Canvas>();
            var rect = (RectTransform)go.transform;
            // For the menu height of 1280, scale is 1920 / 1280 = 1.5. The canvas then measures
            // 720 by 1280 units and is drawn 1.5 times larger, filling 1080 by 1920 pixels.
            float scale = ScreenHeight / referenceHeight;
            rect.sizeDelta = new Vector2(ScreenWidth / scale, referenceHeight);
            rect.localScale = Vector3.one * scale;
            // The canvas is centred on the screen at (540, 960).
            rect.position = new Vector3(ScreenWidth / 2f, ScreenHeight / 2f, 0f);
            return canvas;
        }

        /// <summary>A canvas the camera draws on its UI plane; it follows the camera.</summary>
        public static Canvas CameraCanvas(string name, Camera worldCamera, float planeDistance)
        {
            // With ScreenHeight as the reference, the scale is 1 and the size is 1080 by 1920. The
            // lines below then replace the scale.
            var canvas = Canvas(name, ScreenHeight);
            canvas.worldCamera = worldCamera;
            canvas.planeDistance = planeDistance;
            // This is the height of the camera's view at planeDistance. For a 60 degree field of
            // view at distance 10, it is 2 * 10 * tan 30° ≈ 11.55 world units.
            float worldHeight = 2f * planeDistance * Mathf.Tan(worldCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            // The 1920 units of canvas height are shrunk to the view height, so the canvas exactly
            // fills the camera's view at that depth.
            canvas.transform.localScale = Vector3.one * (worldHeight / ScreenHeight);
            canvas.transform.position = worldCamera.transform.position + worldCamera.transform.forward * planeDistance;
            return canvas;
        }

        /// <summary>An image covering its whole parent, for backgrounds and blockers.</summary>
        public static Image Full(string name, Transform parent, bool raycast = true)
        {
            // The parent must be a RectTransform; otherwise this cast throws. The rect is read at
            // call time, so later resizing of the parent is not followed.
            var size = ((RectTransform)parent).rect.size;
            return Image(name, parent, 0, 0, size.x, size.y, raycast);
        }

        public static RectTransform Rect(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
        {
            var go = Go(name, parent, typeof(RectTransform));
            foreach (var type in components) go.AddComponent(type);
            var rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(w, h);
            // The pivot and anchors are untouched, so x and y offset the object's centre from its
            // parent's centre.
            rect.localPosition = new Vector3(x, y, 0f);
            return rect;
        }

        public static Image Image(string name, Transform parent, float x, float y, float w, float h, bool raycast = true)
        {
            var image = Rect(name, parent, x, y, w, h).gameObject.AddComponent<Image>();
            // Each image gets a fresh blank texture under its own name, so images never share a
            // sprite.
            image.sprite = Art.Sprite(name);
            image.raycastTarget = raycast;
            return image;
        }

        public static Text Text(string name, Transform parent, string text, float x = 0, float y = 0, float w = 300, float h = 60)
        {
            var label = Rect(name, parent, x, y, w, h).gameObject.AddComponent<Text>();
            label.text = text;
            // Labels ignore raycasts, so a label on a button never takes the button's clicks.
            label.raycastTarget = false;
            return label;
        }

        public static Button FullButton(string name, Transform parent)
        {
            var button = Full(name, parent).gameObject.AddComponent<Button>();
            // The button uses the image made by Full for its transition visuals.
            button.targetGraphic = button.GetComponent<Image>();
            return button;
        }

        public static Button Button(string name, Transform parent, float x, float y, float w = 200, float h = 90, string label = null)
        {
            return Button<Button>(name, parent, x, y, w, h, label);
        }

        public static T Button<T>(string name, Transform parent, float x, float y, float w = 200, float h = 90, string label = null) where T : Button
        {
            var image = Image(name, parent, x, y, w, h);
            var button = image.gameObject.AddComponent<T>();
            button.targetGraphic = image;
            // The label is a child of the button, the same size as the button and centred on it,
            // named after it with "Label" appended.
            if (label != null) Text(name + "Label", image.transform, label, 0, 0, w, h);
            return button;
        }

        public static Slider Slider(string name, Transform parent, float x, float y)
        {
            return Image(name, parent, x, y, 400, 40).gameObject.AddComponent<Slider>();
        }

        /// <summary>
        /// Gives an animator its state table. Each state is "name:length[>next][!message]"; the first
        /// is the default. Each trigger is "trigger=state" or "from/trigger=state".
        /// </summary>
        public static Animator Animate(GameObject go, string[] states, params string[] triggers)
        {
            // An animator already on the object is reused, and these states are added to it.
            var animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            foreach (var state in states)
            {
                string rest = state, message = null, next = null;
                int bang = rest.IndexOf('!');
                // The message is cut off first, so it may contain '>' or ':'. For
                // "Hiding:0.3>Hidden" there is no message, next becomes "Hidden", and rest becomes
                // "Hiding:0.3".
                if (bang >= 0) { message = rest.Substring(bang + 1); rest = rest.Substring(0, bang); }
                int arrow = rest.IndexOf('>');
                if (arrow >= 0) { next = rest.Substring(arrow + 1); rest = rest.Substring(0, arrow); }
                var parts = rest.Split(':');
                // The length is parsed with the invariant culture, so "0.3" reads the same
                // whatever decimal separator the device's locale uses.
                animator.DefineState(parts[0], float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), next, message);
            }
            foreach (var trigger in triggers)
            {
                var parts = trigger.Split('=');
                var left = parts[0].Split('/');
                // "Hidden/Show=Showing" defines the trigger Show, leading to Showing, only from
                // Hidden. "Show=Showing" has no from state.
                if (left.Length == 2) animator.DefineTrigger(left[1], parts[1], left[0]);
                else animator.DefineTrigger(left[0], parts[1]);
            }
            return animator;
        }

        /// <summary>The show/hide table shared by markets, the sidebar and responsive elements.</summary>
        public static Animator ShowHide(GameObject go, string initial = "Shown", float length = 0.3f)
        {
            // The length is formatted with the invariant culture so that Animate's invariant parse
            // reads it back.
            string l = length.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var states = new[] { "Shown:" + l, "Hiding:" + l + ">Hidden", "Hidden:" + l, "Showing:" + l + ">Shown" };
            // The default state comes first: Shown, Hidden, or an entrance that ends Shown.
            string first = states.FirstOrDefault(state => state.StartsWith(initial + ":")) ?? initial + ":" + l + ">Shown";
            // With initial "Hidden", the order is Hidden, Shown, Hiding, Showing. An initial
            // matching none of them, such as "Enter", adds "Enter:0.3>Shown" in front of all four.
            return Animate(go, new[] { first }.Concat(states.Where(state => state != first)).ToArray(), "Show=Showing", "Hide=Hiding");
        }
    }

    /// <summary>Blank placeholders for the art the scene files would reference.</summary>
    static class Art
    {
        public static Sprite Sprite(string name, int width = 128, int height = 128)
        {
            // Every call makes a new texture, and the sprite covers the whole texture with its
            // pivot at the centre.
            var texture = new Texture2D(width, height);
            var sprite = UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static AudioClip Clip(string name, float seconds = 1f)
        {
            // The clip is mono at 44100 Hz, so one second is 44100 samples. It is not streamed.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        /// <summary>
        /// This mixer is shared by every group made below.
        /// </summary>
        static readonly AudioMixer s_Mixer = new AudioMixer { name = "MainMixer" };

        public static AudioMixerGroup MixerGroup(string name)
        {
            return new AudioMixerGroup(s_Mixer) { name = name };
        }
    }
}
