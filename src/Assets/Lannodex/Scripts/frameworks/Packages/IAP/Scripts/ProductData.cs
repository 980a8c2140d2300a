/*
 * Holds one store product's id, prices, title, description, country and currency as strings. It
 * can be built empty, from explicit values, as a copy, or from a Prime31 GoogleSkuInfo. In the
 * Google constructor, priceAmountMicros becomes a float and is turned back into a string, so
 * 990000 micros gives "0.99". float.ToString uses the current culture's decimal separator.
 * CountryCode is recomputed from the device language on every read, so values passed in through
 * constructors or the setter are not what callers get back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Frameworks
{
    public class ProductData
    {
        #region Private Members
        /// <summary>
        /// Maps device languages to country codes and is read only through ToCountryCode. Several
        /// languages share a code; for example Chinese, ChineseSimplified and ChineseTraditional
        /// all map to "CN".
        /// </summary>
        private static readonly Dictionary<SystemLanguage, string> COUNTRY_CODES = new Dictionary<SystemLanguage, string>()  
        {
            {SystemLanguage.Afrikaans, "ZA"},
            {SystemLanguage.Arabic, "SA"},
            {SystemLanguage.Basque, "US"},
            {SystemLanguage.Belarusian, "BY"},
            {SystemLanguage.Bulgarian, "BJ"},
            {SystemLanguage.Catalan, "ES"},
            {SystemLanguage.Chinese, "CN"},
            {SystemLanguage.Czech, "HK"},
            {SystemLanguage.Danish, "DK"},
            {SystemLanguage.Dutch, "BE"},
            {SystemLanguage.English, "US"},
            {SystemLanguage.Estonian, "EE"},
            {SystemLanguage.Faroese, "FU"},
            {SystemLanguage.Finnish, "FI"},
            {SystemLanguage.French, "FR"},
            {SystemLanguage.German, "DE"},
            {SystemLanguage.Greek, "JR"},
            {SystemLanguage.Hebrew, "IL"},
            {SystemLanguage.Hungarian, "HU"},
            {SystemLanguage.Icelandic, "IS"},
            {SystemLanguage.Indonesian, "ID"},
            {SystemLanguage.Italian, "IT"},
            {SystemLanguage.Japanese, "JP"},
            {SystemLanguage.Korean, "KR"},
            {SystemLanguage.Latvian, "LV"},
            {SystemLanguage.Lithuanian, "LT"},
            {SystemLanguage.Norwegian, "NO"},
            {SystemLanguage.Polish, "PL"},
            {SystemLanguage.Portuguese, "PT"},
            {SystemLanguage.Romanian, "RO"},
            {SystemLanguage.Russian, "RU"},
            {SystemLanguage.SerboCroatian, "SP"},
            {SystemLanguage.Slovak, "SK"},
            {SystemLanguage.Slovenian, "SI"},
            {SystemLanguage.Spanish, "ES"},
            {SystemLanguage.Swedish, "SE"},
            {SystemLanguage.Thai, "TH"},
            {SystemLanguage.Turkish, "TR"},
            {SystemLanguage.Ukrainian, "UA"},
            {SystemLanguage.Vietnamese, "VN"},
            {SystemLanguage.ChineseSimplified, "CN"},
            {SystemLanguage.ChineseTraditional, "CN"},
            {SystemLanguage.Unknown, "US"}
        };
        #endregion

        #region Public Members
        /// <summary>
        /// Leaves every property at the field initializer values further down.
        /// </summary>
        public ProductData()
        {
        }

        /// <summary>
        /// The countryCode argument is stored but replaced on the next read of CountryCode.
        /// </summary>
        public ProductData(string productId, string formattedPrice, string price, string title, string description, string countryCode, string currencyCode)
        {
            ProductId = productId;
            FormattedPrice = formattedPrice;
            Price = price;
            Title = title;
            Description = description;
            CountryCode = countryCode;
            CurrencyCode = currencyCode;
        }

        /// <summary>
        /// Copies through the getters, so the copy's CountryCode comes from the current device
        /// language rather than any value set on the source.
        /// </summary>
        public ProductData( ProductData myClone )
                    : this( myClone.ProductId, myClone.FormattedPrice, myClone.Price, myClone.Title, myClone.Description, myClone.CountryCode, myClone.CurrencyCode )
        {       }

        // googleInfo.priceAmountMicros / 1,000,000 for price
        public ProductData( Prime31.GoogleSkuInfo googleInfo )
                    : this( googleInfo.productId, googleInfo.price, (Convert.ToSingle(googleInfo.priceAmountMicros) / 1000000).ToString(), googleInfo.title, googleInfo.description, ToCountryCode(Application.systemLanguage), googleInfo.priceCurrencyCode )
        {       }

        public string ProductId
        {
            get
            {
                return m_productId;
            }
            set
            {
                m_productId = value;
            }
        }

        public string FormattedPrice
        {
            get
            {
                return m_formattedPrice;
            }
            set
            {
                m_formattedPrice = value;
            }
        }

        public string Price
        {
            get
            {
                return m_price;
            }
            set
            {
                m_price = value;
            }
        }

        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
            }
        }

        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }


        /// <summary>
        /// These initializers are what a parameterless ProductData reports until its properties are
        /// set.
        /// </summary>
        private string m_productId = "com.test.product";
        private string m_formattedPrice = "$0.99";
        private string m_price = "0.99";
        private string m_title = "Coin Pack 1";
        private string m_description = "Buy some coins.";
        private string m_currencyCode = "USD";
        /// <summary>
        /// This initial value is never returned, because the CountryCode getter overwrites it
        /// before returning.
        /// </summary>
        private string m_countryCode = "USA";

        public string CurrencyCode
        { 
            get 
            {
                return m_currencyCode;
            }
            set 
            { 
                m_currencyCode = value;
            }
        }

        public string CountryCode
        { 
            get 
            {
                // Every read refreshes the field from Application.systemLanguage, which overrides
                // anything set earlier.
                m_countryCode = ToCountryCode( Application.systemLanguage );
                return m_countryCode;
            }
            set
            { 
                m_countryCode = value;
            }
        } 

        /// <summary>
        /// Translates a SystemLanguage to it's 2 letter country code, e.g. SystemLanguage.ENGLISH to "US".
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static string ToCountryCode( SystemLanguage language )
        {
            string country;  
            if ( COUNTRY_CODES.TryGetValue( language, out country ) )  
            {  
                return country;  
            }  
            // Any language missing from the table gets the Unknown entry's code, so the method
            // never throws for an unlisted language.
            return COUNTRY_CODES[ SystemLanguage.Unknown ];  
        }
        #endregion
    }
}
