using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// Plain data holder for a store product. price is declared as a string, so parse it before
    /// doing arithmetic.
    /// </summary>
    public class StoreKitProduct
    {
        public string productIdentifier;
        public string formattedPrice;      // the formatted price for the receiver's locale.
        public string price;               // the price as a float
        public string title;               // the localized title of the product
        public string description;         // the localized description of the product
        public string countryCode;
        public string currencyCode;
    }
}
