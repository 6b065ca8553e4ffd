using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deck prices, looked up by deck id.
/// </summary>
public class DeckPriceDatabase : ScriptableObject
{
    public List<DeckPriceEntry> items = new List<DeckPriceEntry>();
}
