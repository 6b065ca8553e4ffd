/*
 * Holds an id and UI references for one market item; the type is marked obsolete.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Obsolete]
public class MarketItemBehaviour : MonoBehaviour
{
    public object id;

    public Image image;

    public Text description;

    public Button buyButton;
    public Image buyButtonImage;
    public Text buyButtonText;
}
