/*
 * Describes one purchasable product, with its price and value stored as strings. InAppManager
 * registers productName with the store and parses productValue as a coin amount.
 */
using UnityEngine.Purchasing;

[System.Serializable]
public class InAppData
{
    public string productName;
    public string productPrice;
    public string productValue;
    public string productDisplayValue;
    public bool isBestOfferAvailable;
    /// <summary>
    /// Not set by the constructor; InAppManager fills it after store initialization.
    /// </summary>
    public ProductMetadata productMetadata;


    public InAppData(string _productName, string _productPrice, string _productValue,
        string _productDisplayValue, bool _isBestOfferAvailable)
    {
        productName = _productName;
        productPrice = _productPrice;
        productValue = _productValue;
        productDisplayValue = _productDisplayValue;
        isBestOfferAvailable = _isBestOfferAvailable;
    }
}
