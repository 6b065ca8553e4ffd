/*
 * Gives static access to the BoostManagerComponent held in Instance, and each call forwards to it.
 * When no Instance is set, each call logs an error and returns a fallback value instead of
 * throwing.
 */
using UnityEngine;

public class BoostManager : MonoBehaviour
{
    /// <summary>
    /// This has to be assigned before any static call; this class never sets it.
    /// </summary>
    public static BoostManagerComponent Instance {
        get;
        set;
    }

    public static BoostType GetSelectedBoostType(int boostSelectionIndex) {
        if (Instance != null) {
            return Instance.GetSelectedBoostType(boostSelectionIndex);
        } else {
            Debug.LogError("[BoostManager.GetSelectedBoostType] Instance is null.");
        }

        // When Instance is unset the result is BoostType.EMPTY, so callers see an empty slot
        // rather than an exception.
        return BoostType.EMPTY;
    }

    public static void UnselectAllBoosts() {
        if (Instance != null) {
            Instance.UnselectAllBoosts();
        } else {
            Debug.LogError("[BoostManager.GetSelectedBoostType] Instance is null.");
        }
    }

    public static int SelectBoost(BoostType type) {
        if (Instance != null) {
            return Instance.SelectBoost(type);
        } else {
            Debug.LogError("[BoostManager.SelectBoost] Instance is null.");
        }
        // When Instance is unset the result is -1.
        return -1;
    }

    public static int UnselectBoost(BoostType type) {
        if (Instance != null) {
            return Instance.UnselectBoost(type);
        } else {
            Debug.LogError("[BoostManager.UnselectBoost] Instance is null.");
        }
        return -1;
    }

    public void Setup() {
    }

    public static bool IsSelected(BoostType type) {
        if (Instance != null) {
            return Instance.IsSelected(type);
        } else {
            Debug.LogError("[BoostManager.IsSelected] Instance is null.");
        }

        // When Instance is unset the result is false, so the boost counts as not selected.
        return false;
    }

    public static bool HasEmptySlot() {
        if (Instance != null) {
            return Instance.HasEmptySlot();
        } else {
            Debug.LogError("[BoostManager.HasEmptySlot] Instance is null.");
        }

        // When Instance is unset the result is false, so no free slot is reported.
        return false;
    }

    public static BoostData GetBoostData(BoostType boostType) {
        if (Instance != null) {
            return Instance.GetBoostData(boostType);
        } else {
            Debug.LogError("[BoostManager.GetBoostData] Instance is null.");
        }

        // When Instance is unset the result is null, so callers must check for null.
        return null;
    }
}
