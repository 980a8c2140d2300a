/*
 * Serializable pair of a store product id and its Unity IAP product type, used to register
 * products.
 */
using UnityEngine.Purchasing;

[System.Serializable]
public class SingleIap
{
    public string productId;
    public ProductType productType;
}
