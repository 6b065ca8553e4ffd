// Stand-in for UnityEngine.UI.ScrollRect and LayoutElement: no layout or scrolling runs; ScrollRect
// only holds its content.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
    }

    public class LayoutElement : UIBehaviour { }
}
