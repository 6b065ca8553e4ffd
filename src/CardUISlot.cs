/*
 * Exposes the image a card's artwork is shown in.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardUISlot : MonoBehaviour
{
    public Image cardImage;
}
