using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Previews of every deck on sale, in the order the deck shop lists them.
/// </summary>
public class DeckPreviewDatabase : ScriptableObject
{
    public List<DeckPreview> items = new List<DeckPreview>();
}
