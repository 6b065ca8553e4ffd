/*
 * Adds items to a ScrollRect's content and finds them again by id, scanning the content's direct
 * children.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectContentController : MonoBehaviour
{
    private ScrollRect m_ScrollRect;

    public Transform ContenTransform
    {
        get { return m_ScrollRect.content.transform; }
    }

    void Awake()
    {
        m_ScrollRect = GetComponent<ScrollRect>();
    }

    public void AddItem(ScrollRectContentItem contentItem)
    {
        // Passing false keeps the item's local layout values instead of preserving its world
        // position.
        contentItem.transform.SetParent(ContenTransform, false);
    }
    public ScrollRectContentItem FindItemById(object id)
    {
        for (int i = 0; i < ContenTransform.childCount; ++i)
        {
            var item = ContenTransform.GetChild(i).GetComponent<ScrollRectContentItem>();
            // The first child whose id Equals the given one wins. A boxed 5 matches 5 by value.
            if ((item != null) && item.id.Equals(id))
            {
                return item;
            }
        }
        return null;
    }
}
