/*
 * Holds one boost slot's icon, label, button and click sound. The setters write into them and
 * return false only when the image or label is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostUISlot : MonoBehaviour
{
    public Image image;

    [Tooltip("It has to do with activation. Not the boost itself.")]
    public Text label;

    public Button clickButton;

    public AudioClip clickClip;

    public bool SetIcon(Sprite icon)
    {
        if (image == null)
        {
            return false;
        }
        image.sprite = icon;
        return true;
    }
    public bool SetActivationSfx(AudioClip sfx)
    {
        // There is no null case here, so this always reports success.
        clickClip = sfx;
        return true;
    }
    public bool SetText(string text)
    {
        if (label == null)
        {
            return false;
        }
        label.text = text;
        return true;
    }
}
