/*
 * Builds the in-game boost bar once, on Awake. UI slot i shows the boost selected at index i in
 * the boost manager. A slot with a boost gets the icon and activation sound from the boost's data,
 * plus a Boost component matching its type that is then attached to the slot. A slot whose
 * selection is EMPTY is hidden.
 */
using System;
using UnityEngine;

public class BoostMenuBehaviours : MonoBehaviour
{
    public BoostUISlot[] boostUISlots;

    protected void Awake()
    {
        for (int i = 0; i < boostUISlots.Length; i++)
        {
            // The manager logs an error for an index it doesn't hold and returns EMPTY, so extra
            // UI slots end up hidden.
            var boostType = BoostManager.GetSelectedBoostType(i);

            if (boostType != BoostType.EMPTY)
            {
                var boostData = BoostManager.GetBoostData(boostType);

                boostUISlots[i].SetIcon(boostData.icon);
                boostUISlots[i].SetActivationSfx(boostData.activationSfx);
                
                AddBoostComponentToSlot(boostUISlots[i], boostType);    
            }
            else
            {
                boostUISlots[i].gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Adds the concrete Boost component for the type to the slot's own GameObject. A null slot is
    /// skipped, EMPTY adds nothing, and an undefined enum value throws.
    /// </summary>
    private void AddBoostComponentToSlot(BoostUISlot boostUISlot, BoostType boostType)
    {
        if (boostUISlot == null)
            return;

        Boost boost = null;
        switch (boostType)
        {
            case BoostType.EMPTY: break;
            case BoostType.ILUMINA: boost = boostUISlot.gameObject.AddComponent<BoostIlumina>(); break;
            case BoostType.BEST_PLAY: boost = boostUISlot.gameObject.AddComponent<BoostBestPlay>(); break;
            case BoostType.EXTRA_CARDS: boost = boostUISlot.gameObject.AddComponent<BoostExtraCards>(); break;
            case BoostType.VISION: boost = boostUISlot.gameObject.AddComponent<BoostVision>(); break;
            case BoostType.NEXT_CARD: boost = boostUISlot.gameObject.AddComponent<BoostNextCard>(); break;
            case BoostType.UNDO: boost = boostUISlot.gameObject.AddComponent<BoostUndo>(); break;
            default: throw new ArgumentOutOfRangeException(nameof(boostType), boostType, null);
        }

        // Unity's object truth test is false when nothing was added, as with EMPTY.
        if (boost)
            boost.AttachToUISlot(boostUISlot);
    }
}
