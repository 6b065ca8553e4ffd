using UnityEngine;

/// <summary>
/// One BoostData per BoostType, indexed by the enum value (EMPTY first).
/// </summary>
public class BoostDataTable : ScriptableObject
{
    public BoostData[] items;
}
