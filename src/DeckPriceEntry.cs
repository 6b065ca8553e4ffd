/// <summary>
/// Price of a deck in diamonds.
/// </summary>
[System.Serializable]
public class DeckPriceEntry
{
    public int id;
    public int price;
}
