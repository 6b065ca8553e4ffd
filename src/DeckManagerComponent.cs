/*
 * Singleton scene object that owns the loaded decks and drives their loading. Once the asset
 * bundle manager is initialized, it requests deck 0 and loads the deck preview database in a
 * coroutine. When both that database and the user info service are ready, it requests each of the
 * player's decks that has an entry in the database. Every load operation goes into a list that
 * Update polls each frame: finished decks are stored, their bundles unloaded and the result
 * broadcast on DeckManagerBus.
 */
using System.Collections;
using UnityEngine;
using AssetBundles;
using static Backend;
using System;
using System.Collections.Generic;

public class DeckManagerComponent : MonoBehaviour, UserInfoServiceBus.IHandler, AssetBundleManagerBus.IHandler {

    [Tooltip("Reference to the Deck Preview Database ScriptableObject instance.")]
    public DeckPreviewDatabase deckPreviewDatabase;
	[HideInInspector]
    public Dictionary<int, Deck> decks = new Dictionary<int, Deck>();

    /// <summary>
    /// Pending operations, added through AddLoadOperation and removed by Update once done.
    /// </summary>
    private readonly List<AssetBundleLoadAllAssetsOperation> m_LoadAllAssetsOperationsList = new List<AssetBundleLoadAllAssetsOperation>();
    
    public void AddLoadOperation(AssetBundleLoadAllAssetsOperation operation)
	{
		m_LoadAllAssetsOperationsList.Add(operation);
	}
	#region Unity Events

	protected void Awake()
	{
		// The first instance is kept. Later copies are destroyed immediately and return before
		// connecting to the buses, so only the kept instance receives callbacks.
		if (DeckManager.Instance == null)
		{
			DeckManager.Instance = this;
		}
		else
		{
			DestroyImmediate(gameObject);
			return;
		}

        DontDestroyOnLoad(gameObject);

		EBus<AssetBundleManagerBus.IHandler, AssetBundleManagerBus.Traits>.Connect(this);
		EBus<UserInfoServiceBus.IHandler, UserInfoServiceBus.Traits>.Connect(this);

        // Covers the case where the asset bundle manager is already initialized when this object
        // wakes; otherwise OnInitializeComplete runs as a bus handler.
        if (AssetBundleManager.IsInitialized())
        {
            OnInitializeComplete();
        }
    }

	public void OnDestroy()
	{
		EBus<UserInfoServiceBus.IHandler, UserInfoServiceBus.Traits>.Disconnect(this);
		EBus<AssetBundleManagerBus.IHandler, AssetBundleManagerBus.Traits>.Disconnect(this);
    }
	
	protected void Update()
	{
		// Finished operations are collected and removed after the loop, because removing items
		// from a List while a foreach enumerates it throws.
		List<AssetBundleLoadAllAssetsOperation> markedToRemove = new List<AssetBundleLoadAllAssetsOperation>();
		foreach (AssetBundleLoadAllAssetsOperation operation in m_LoadAllAssetsOperationsList)
		{
			if (operation.IsDone())
			{
				// A finished operation with no Deck at index 0 broadcasts a failure with id 0 and
				// an empty name, and is dropped.
				if (operation.GetAsset<Deck>(0) == null)
				{
					EBus<DeckManagerBus.IHandler, DeckManagerBus.Traits>.Broadcast(DeckManagerBus.Events.OnDeckLoadFails, 0, string.Empty);
					Debug.Log("Deck [deckId:] was not loaded. Missing the asset from AB!");
					
					markedToRemove.Add(operation);
					continue;
				}

				Deck deck = operation.GetAsset<Deck>(0);
				// Only a newly added deck has its bundle unloaded; a duplicate id is logged. In
				// both cases completion is broadcast and the operation is dropped.
				if (!decks.ContainsKey(deck.deckId))
				{
                    decks.Add(deck.deckId, deck);

					DeckManager.ReleaseDeckAssetBundle(deck.deckId);
				}
				else
				{
					Debug.LogWarningFormat("Deck [deckId: {0}] has been added to the database already", deck.deckId);
				}

				markedToRemove.Add(operation);
				EBus<DeckManagerBus.IHandler, DeckManagerBus.Traits>.Broadcast(DeckManagerBus.Events.OnDeckLoadComplete, deck.deckId, deck.deckName);
			}
		}

		m_LoadAllAssetsOperationsList.RemoveAll((AssetBundleLoadAllAssetsOperation operation) => markedToRemove.Contains(operation));
	}

	public void OnInitializeComplete()
	{
		if (!DeckManager.IsDeckLoaded(0))
		{
			DeckManager.LoadDeckAssync(0);
		}

		StartCoroutine(LoadDeckPreviewDatabaseCoroutine());
	}

	private IEnumerator LoadDeckPreviewDatabaseCoroutine() 
	{
		AssetBundleLoadAllAssetsOperation operation = AssetBundleManager.LoadAllAssetsAsync("deck-preview-database", typeof(DeckPreviewDatabase));

		// Waits for the operation to finish before reading its first asset.
		yield return operation;

		deckPreviewDatabase = operation.GetAsset<DeckPreviewDatabase> (0);

        // If user info is not ready yet, OnServiceReady loads the player's decks later.
        if (!UserInfoService.IsServiceReady()) { yield break; }

        LoadPlayerDecks();
    }

	private void LoadPlayerDecks()
	{
		Debug.Log("[DeckManagerComponent] Loading Player's decks.");

        if (!UserInfoService.IsServiceReady())
		{
			Debug.LogError("[DeckManagerComponent] Loading Player's decks error: DBTablesService is not ready!");
			return;
		}

		foreach (int deckId in UserInfoService.userInfo.decks)
		{
			if (DeckManager.IsDeckLoaded(deckId))
			{
				continue;
			}
            
            // Only ids that have a preview entry are requested; any other id is skipped without a
            // log.
            var deckPreview = deckPreviewDatabase.items.Find((DeckPreview preview) => preview.id == deckId);
            if (deckPreview != null)
            {
                DeckManager.LoadDeckAssync(deckPreview.id);
            }
		}
	}


	/// <summary>
	/// Both readiness orders lead to LoadPlayerDecks: this handler covers user info becoming ready
	/// after the preview database has loaded; before that, the database coroutine loads them.
	/// </summary>
	public void OnServiceReady() {
        if (AssetBundleManager.IsInitialized() && deckPreviewDatabase != null) {
            LoadPlayerDecks();
        }
    }

    #endregion // Unity Events
}
