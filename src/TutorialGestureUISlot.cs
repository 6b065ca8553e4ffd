/*
 * Moves and fades the tutorial hand image. Each method does nothing when no image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGestureUISlot : MonoBehaviour
{
    [SerializeField] private Image m_Hand;
    
    // Methods
    public void MoveHandTo(Vector3 position)
    {
        if (m_Hand)
        {
            // The position is local, that is, relative to the hand's parent.
            m_Hand.transform.localPosition = position;
        }
    }

    public void SetOpacity(float opacity)
    {
        if (m_Hand)
        {
            // Color is a value type, so it is copied, only its alpha is changed, and it is
            // assigned back.
            Color handColor = m_Hand.color;
            handColor.a = opacity;
            m_Hand.color = handColor;
        }
    }
}
