/*
 * Keeps one persistent component with three boost slots. Each slot holds a BoostType, and
 * BoostType.EMPTY marks a free slot. SelectBoost fills the first free slot and UnselectBoost
 * clears the first slot holding the given type. Both return the slot index, or -1 when nothing
 * changed, and both keep m_AddIndex equal to the number of filled slots. Reads go through
 * GetSelectedBoostType by slot index, and GetBoostData maps a type to its table entry.
 */
using System;
using System.Linq;
using UnityEngine;

public class BoostManagerComponent : MonoBehaviour
{
    [SerializeField]
    private BoostDataTable m_BoostDataTable;
    
    private const int N_BOOST = 3;
    
    /// <summary>
    /// Count of filled slots; it bounds the guards in SelectBoost and UnselectBoost.
    /// </summary>
    private int m_AddIndex;
    private readonly BoostType[] m_Boosts = new BoostType[N_BOOST];

    // Life cycle methods

    private void Awake()
    {
        // There's only one BoostManagerComponent instance, so we will ensure this.
        
        if (BoostManager.Instance == null)
        {
            // The first instance registers itself; any later one destroys itself and returns
            // before DontDestroyOnLoad.
            BoostManager.Instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }
        
        // Avoid this being destroyed between level transitions
        DontDestroyOnLoad(gameObject);
    }
    
    // Methods

    public int SelectBoost(BoostType type)
    {
        // The same type is not checked for, so selecting it twice fills two slots. Example: with
        // [ILUMINA, EMPTY, EMPTY], selecting VISION returns 1 and the count becomes 2.
        if (0 <= m_AddIndex && m_AddIndex < m_Boosts.Length)
        {
            for (int i = 0; i < m_Boosts.Length; i++)
            {
                if (m_Boosts[i] == BoostType.EMPTY)
                {
                    m_Boosts[i] = type;
                    m_AddIndex++;
                    return i;
                }
            }
        }

        return -1;
    }

    public int UnselectBoost(BoostType type)
    {
        // With no filled slots (count 0), nothing is searched and -1 is returned.
        if (0 < m_AddIndex && m_AddIndex <= m_Boosts.Length)
        {
            for (int i = 0; i < m_Boosts.Length; i++)
            {
                if (m_Boosts[i] == type)
                {
                    m_Boosts[i] = BoostType.EMPTY;
                    m_AddIndex--;
                    return i;
                }
            }
        }

        return -1;
    }

    public void UnselectAllBoosts()
    {
        for (int i = 0; i < N_BOOST; i++)
        {
            m_Boosts[i] = BoostType.EMPTY;
        }
        m_AddIndex = 0;
    }

    public bool IsSelected(BoostType type)
    {
        return m_Boosts.Any(t => t == type);
    }

    public bool HasEmptySlot()
    {
        return m_Boosts.Contains(BoostType.EMPTY);
    }

    public BoostType GetSelectedBoostType(int boostSelectionIndex)
    {
        if (boostSelectionIndex >= 0 && boostSelectionIndex < m_Boosts.Length)
        {
            return m_Boosts[boostSelectionIndex];
        }

        // An out-of-range index is logged and reads as EMPTY, so callers treat it as a free slot.
        Debug.LogError("[BoostManagerComponent.GetSelectedBoostType] Invalid boost selection index: " + boostSelectionIndex);
        return BoostType.EMPTY;
    }

    public BoostData GetBoostData(BoostType boostType)
    {
        // The table's entries must be ordered by the enum's integer values, because the cast is
        // used directly as the index.
        return m_BoostDataTable.items[(int)boostType];
    }
}
