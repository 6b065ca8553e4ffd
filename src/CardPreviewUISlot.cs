using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card slot that adds a border image.
/// </summary>
public class CardPreviewUISlot : CardUISlot
{
    // Card border image.
    public Image border;
}
