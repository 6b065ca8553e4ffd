using UnityEngine;

/// <summary>
/// Art of one deck: the board background, the score highlight, a face sprite per card value
/// (0 to 24) and the card back. Deck 0 ships in Resources; the others come from bundles.
/// </summary>
public class Deck : ScriptableObject
{
    public int deckId;
    public string deckName;
    public Texture2D gameBoardBackground;
    public Sprite scoreHighlightSprite;
    public Sprite[] cardSprites;
    public Sprite cardBackSprite;

    public Sprite GetScoreHighlightSprite()
    {
        return scoreHighlightSprite;
    }
}
