/*
 * MonoBehaviour holding one CanvasGroup reference, serialized for the inspector; it has no
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialUISlot : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_CanvasGroup;
}
