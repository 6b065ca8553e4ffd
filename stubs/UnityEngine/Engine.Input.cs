// Stand-in for the engine's input system and UI event delivery (host-facing): the screen, the mouse
// and touches the host feeds, a UI raycast, and pointer events sent to an object's handlers the way
// the event system does (ExecuteEvents.ExecuteHierarchy).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static void SetScreen(int width, int height, float dpi)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
        }

        public static void SetMouse(Vector2 position, bool down)
        {
            Input.s_Mouse = position;
            Input.s_MouseDown = down;
        }

        // One touch per point, fingerIds 0..n-1; no points lifts every finger. The mouse follows
        // the first touch.
        public static void SetTouches(params Vector2[] points)
        {
            Input.s_Touches = points.Select((p, i) => new Touch { fingerId = i, position = p }).ToArray();
            if (points.Length > 0) Input.s_Mouse = points[0];
        }

        // The topmost active, raycast-target Graphic whose screen rect holds the point (later loaded
        // scenes on top, objects kept across loads above them, then later in the hierarchy),
        // skipping those under a CanvasGroup that does not block raycasts; null when there is none.
        public static GameObject Raycast(Vector2 screenPoint)
        {
            var order = new List<GameObject>();
            List<string> scenes = LoadedScenes().ToList();
            foreach (GameObject root in Objects().Where(o => o.transform.parent == null)
                         .OrderBy(o => { int i = scenes.IndexOf(SceneOf(o)); return i < 0 ? int.MaxValue : i; }))
                AddDepthFirst(root.transform, order);
            var corners = new Vector3[4];
            for (int i = order.Count - 1; i >= 0; i--)
            {
                var graphic = order[i].GetComponent<Graphic>();
                if (graphic == null || !graphic.isActiveAndEnabled || !graphic.raycastTarget || !BlocksRaycasts(graphic.transform)) continue;
                graphic.rectTransform.GetWorldCorners(corners);
                Canvas canvas = graphic.canvas;
                if (canvas != null && canvas.worldCamera != null)
                    for (int c = 0; c < 4; c++) corners[c] = canvas.worldCamera.WorldToScreenPoint(corners[c]);
                if (RectTransformUtility.Contains(corners, screenPoint)) return order[i];
            }
            return null;
        }

        static void AddDepthFirst(Transform t, List<GameObject> order)
        {
            if (!t.gameObject.activeInHierarchy) return;
            order.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) AddDepthFirst(t.GetChild(i), order);
        }

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return false;
            }
            return true;
        }

        // Sends "down", "up", "click", "beginDrag", "drag" or "endDrag" at the current pointer
        // position to the first object from target up its parents that handles it (every active,
        // enabled handler on that object). Handler exceptions are logged, as the event system does.
        public static void Pointer(GameObject target, string eventName)
        {
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            switch (eventName)
            {
                case "down": Deliver<IPointerDownHandler>(target, h => h.OnPointerDown(data)); break;
                case "up": Deliver<IPointerUpHandler>(target, h => h.OnPointerUp(data)); break;
                case "click": Deliver<IPointerClickHandler>(target, h => h.OnPointerClick(data)); break;
                case "beginDrag": Deliver<IBeginDragHandler>(target, h => h.OnBeginDrag(data)); break;
                case "drag": Deliver<IDragHandler>(target, h => h.OnDrag(data)); break;
                case "endDrag": Deliver<IEndDragHandler>(target, h => h.OnEndDrag(data)); break;
                default: throw new ArgumentException("Unknown pointer event " + eventName);
            }
        }

        static void Deliver<T>(GameObject target, Action<T> send) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                List<T> handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (T handler in handlers)
                {
                    try { send(handler); }
                    catch (Exception e) { LogException(e); }
                }
                return;
            }
        }
    }
}
