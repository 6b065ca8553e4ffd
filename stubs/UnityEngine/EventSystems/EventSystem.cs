// Stand-in for UnityEngine.EventSystems: UIBehaviour, the pointer event data and handler interfaces,
// and the EventSystem. There is no input module: the host sends pointer events to an object with
// Engine.Pointer and finds the UI object under a point with Engine.Raycast.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        [SerializeField] private int m_DragThreshold = 10;

        public static EventSystem current { get { return s_Enabled.Count > 0 ? s_Enabled[0] : null; } }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        protected override void OnEnable() { s_Enabled.Add(this); }
        protected override void OnDisable() { s_Enabled.Remove(this); }

        // True while the given pointer (-1: the mouse, else a touch's fingerId) is on a UI object.
        public bool IsPointerOverGameObject(int pointerId)
        {
            if (pointerId < 0) return Engine.Raycast(Input.mousePosition) != null;
            foreach (Touch touch in Input.s_Touches)
                if (touch.fingerId == pointerId) return Engine.Raycast(touch.position) != null;
            return false;
        }
    }
}
