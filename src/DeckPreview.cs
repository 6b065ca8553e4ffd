using UnityEngine;

/// <summary>
/// The shop's picture of a deck, matched to the deck by id.
/// </summary>
[System.Serializable]
public class DeckPreview
{
    public int id;
    public Sprite previewSprite;
}
