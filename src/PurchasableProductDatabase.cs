using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The diamond packs the shop lists, in shop order.
/// </summary>
public class PurchasableProductDatabase : ScriptableObject
{
    public List<PurchasableProduct> products = new List<PurchasableProduct>();
}
