/*
 * One scroll-list row: an id used for lookup, plus its image, description and button widgets.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class ScrollRectContentItem : MonoBehaviour
{
    public object id;
    
    public Image imageElement;
    public Text descriptionElement;
    public Button buttonElement;
    public Text buttonTextElement;
}
