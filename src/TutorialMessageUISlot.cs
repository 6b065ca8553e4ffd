/*
 * Holds the tutorial message text and its background opacity; each setter does nothing if its
 * reference is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessageUISlot : MonoBehaviour {
    [SerializeField] private CanvasGroup m_Background;
    [SerializeField] private Text m_Message;

    public void SetMessage(string message) {
        if (m_Message != null) {
            m_Message.text = message;
        }
    }

    public void SetOpacity(float opacity) {
        if (m_Background) {
            m_Background.alpha = opacity;
        }
    }
}
