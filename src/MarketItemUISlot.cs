using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// __SIZE__ follows the last boost, so it equals the number of values including EMPTY, i.e. 7.
/// </summary>
public enum BoostType { EMPTY = 0, ILUMINA, BEST_PLAY, EXTRA_CARDS, VISION, NEXT_CARD, UNDO, __SIZE__ };

public class MarketItemUISlot : UISlotBehaviour
{
    // The following references must be set in order to have the UISlot working.
    public object id;  // Holds the current product description.
    public Image image;  // The image for the given item.
    public Text description;  // The description for the given item.
    public Button actionButton;  // OK, BUY, GET
    public Image actionButtonBackground;  // Different color according to ActionButton's text
    public Text actionButtonText;  // Text to be shown according to current state.
    public Image actionButtonIcon;	// icon to show in the action button
    public Text actionButtonAlternativeText;  // This text will be shown only when current state requires it.
}
