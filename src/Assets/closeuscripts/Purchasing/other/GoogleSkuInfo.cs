/*
 * Holds one store product's details, all as strings, including the price in micros.
 */
using UnityEngine;

namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
        public string title;
        public string description;
        public string priceAmountMicros;
        public string priceCurrencyCode;
    }
}
