using UnityEngine;

/// <summary>
/// A diamond pack sold for real money; productId is the store's product id.
/// </summary>
[System.Serializable]
public class PurchasableProduct
{
    public string productId;
    public string name;
    public Sprite image;
    public int numDiamonds;
}
