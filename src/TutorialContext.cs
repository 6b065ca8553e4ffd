/*
 * Shared tutorial state. It holds the main canvas group, the message and gesture UI slots, and
 * progress counters for single, double and triple scores, cards drawn and cards placed, plus a
 * flag for card rotation. The getters return the fields unchanged.
 */
using UnityEngine;

public class TutorialContext
{
    public CanvasGroup m_MainCanvasGroup;
    public TutorialMessageUISlot m_MessageUISlot;
    public TutorialGestureUISlot m_GestureUISlot;
    
    // Flags
    public int m_SingleScores;
    public int m_DoubleScores;
    public int m_TripleScores;
    public bool m_CardRotated;
    public int m_CardsDrawn;
    public int m_CardsPlaced;
        
    // Methods
    public CanvasGroup GetMainCanvasGroup() => m_MainCanvasGroup;
    public TutorialMessageUISlot GetMessageObject() => m_MessageUISlot;
    public TutorialGestureUISlot GetGestureObject() => m_GestureUISlot;
}
