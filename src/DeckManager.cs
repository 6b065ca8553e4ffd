/*
 * Static access point for deck assets held by the DeckManagerComponent stored in Instance, which
 * its Awake sets and which must exist before any method here is used. Lookups fall back to deck 0,
 * then to the "Deck-Default" resource, so a request for an unavailable deck yields the default
 * instead. Load calls start asset bundle operations and hand them to the component, whose Update
 * fills the decks dictionary when they finish. GetSelectedDeck caches its result and refetches
 * when the stored preference changes.
 */
using static Backend;
using UnityEngine;

public static class DeckManager
{
    public static DeckManagerComponent Instance { get; set; } = null;
    /// <summary>
    /// Cached result of GetSelectedDeck; its deckId is compared with the stored preference to
    /// decide when to refetch.
    /// </summary>
    static Deck s_SelectedDeck = null;
   
    public static Deck GetDeck(int deckId)
    {
        // A nonzero id is served only when the backend is Ready and the deck is loaded; otherwise
        // the call recurses with 0, which always takes the else branch and ends there.
        if(deckId != 0)
        {
            if (Backend.CurrentState != State.Ready)
            {
                return GetDeck(0);
            }

            if (Instance.decks.TryGetValue(deckId, out Deck deck))
            {
                return deck;
            }

            Debug.LogWarning("[DeckManager] Deck not found: " + deckId);
            return GetDeck(0);
        }
        else
        {
            // Deck 0 is used from the dictionary once its bundle has loaded; until then the
            // resource copy is returned.
            if (Instance.decks.ContainsKey(0))
            {
                return Instance.decks[0];
            }
            else
            {
                return Resources.Load<Deck>("Deck-Default");
            }
        }
    }

    public static Deck GetSelectedDeck()
    {
        if (PlayerPrefsService.IsServiceReady())
        {
            int selectedDeckId = PlayerPrefsService.PlayerPrefsDataset.SelectedDeck;
            // Example: the cache holds deck 3 and the preference becomes 5. If deck 5 is not
            // loaded, GetDeck returns deck 0, whose id differs from 5, so every call refetches
            // until deck 5 arrives.
            if (s_SelectedDeck == null || s_SelectedDeck.deckId != selectedDeckId)
            {
                s_SelectedDeck = GetDeck(selectedDeckId);
            }
        }
        else
        {
            // Without the preference service, any deck already cached is kept; otherwise the
            // default is cached.
            if (s_SelectedDeck == null)
            {
                s_SelectedDeck = GetDeck(0);
            }
        }

        return s_SelectedDeck;
    }
    
    public static DeckPreview GetDeckPreview(int deckId) {
        // Linear search by id; the result is null when there is no database or no entry matches.
        return Instance.deckPreviewDatabase ? Instance.deckPreviewDatabase.items.Find((DeckPreview deckPreview) => deckPreview.id == deckId) : null;
    }

    public static DeckPreviewDatabase GetDeckPreviewDatabase() {
        return Instance.deckPreviewDatabase;
    }

    public static bool IsDeckLoaded(int deckId)
    {
        return Instance.decks.ContainsKey(deckId);
    }

    public static AssetBundles.AssetBundleLoadAllAssetsOperation[] LoadDecksAssync(int[] decksId)
	{
        // One operation per id, in the same order as the input; registering each with the
        // component lets its Update store the loaded deck.
        AssetBundles.AssetBundleLoadAllAssetsOperation[] operations = new AssetBundles.AssetBundleLoadAllAssetsOperation[decksId.Length];
		for (int i = 0; i < decksId.Length; i++)
		{
			int deckId = decksId[i];

			string assetBundleName = DeckManagerUtility.GetAssetBundleNameForDeck(deckId);
            operations[i] = AssetBundles.AssetBundleManager.LoadAllAssetsAsync(assetBundleName, typeof(Deck));
			Instance.AddLoadOperation(operations[i]);
		}

        return operations;
	}

    public static AssetBundles.AssetBundleLoadAllAssetsOperation LoadDeckAssync(int deckId) 
    {
		string assetBundleName = DeckManagerUtility.GetAssetBundleNameForDeck(deckId);
        AssetBundles.AssetBundleLoadAllAssetsOperation operation = AssetBundles.AssetBundleManager.LoadAllAssetsAsync(assetBundleName, typeof(Deck));

        Instance.AddLoadOperation(operation);

        return operation;
    }

    public static void ReleaseDeckAssetBundle(int deckId)
	{
		// Uses the same id-to-bundle-name mapping as the load calls; the component calls this
		// after storing a newly loaded deck.
		string assetBundleName = DeckManagerUtility.GetAssetBundleNameForDeck(deckId);
		AssetBundles.AssetBundleManager.UnloadAssetBundle(assetBundleName);
	}
}
