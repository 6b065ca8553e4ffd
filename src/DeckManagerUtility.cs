/// <summary>
/// Builds a deck's asset bundle name; for example, deck id 3 gives "deck-3-ab".
/// </summary>
public static class DeckManagerUtility
{
    public static string GetAssetBundleNameForDeck(int deckId)
    {
        return "deck-" + deckId + "-ab";
    }
}
