/*
 * Stands in for a store. InitService records a ProductData for each non-empty id and marks the
 * service ready. Once the service is ready, PurchaseProduct starts a coroutine that answers a
 * frame later with a failed TransactionInfo. m_waitingForPurchase holds from the start of a
 * purchase until that answer, so a second purchase in between is refused and
 * isWaitingForPurchaseResponse reports true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Frameworks
{
    /// <summary>
    /// The purchase service used when no store is set on the PurchaseServiceFactory: it knows the products it was
    /// given, but it has no billing behind it, so every purchase it starts comes back failed (nothing is ever paid).
    /// </summary>
    public class StubPurchaseService : MonoBehaviour, IPurchaseService
    {
		#region Private Members
        /// <summary>
        /// Sent as the error text of every failed transaction and written to the debug log.
        /// </summary>
        private const string NO_BILLING_ERROR = "No store: the stub purchase service cannot take payments.";

        /// <summary>
        /// Keyed by product id, so an id listed twice in ProductIds leaves one entry.
        /// </summary>
        private readonly Dictionary<string, ProductData> m_products = new Dictionary<string, ProductData>();
        private bool m_initialized;
        private bool m_debugLogging;
        private bool m_waitingForPurchase;
		#endregion

		#region Public Methods
        /// <summary>
        /// Calling this again clears the earlier products. A null id list still leaves the service
        /// ready with zero products, and the callback gets true at once, before this method
        /// returns.
        /// </summary>
        public void InitService(string[] ProductIds, string iapKey, bool enableDebugLogging, Action<bool> callback)
        {
            m_debugLogging = enableDebugLogging;
            m_products.Clear();
            if (ProductIds != null)
            {
                foreach (string productId in ProductIds)
                {
                    if (!string.IsNullOrEmpty(productId))
                    {
                        // No store to ask: the product is known by its id only, with no price.
                        m_products[productId] = new ProductData(productId, string.Empty, string.Empty, productId, string.Empty,
                            ProductData.ToCountryCode(Application.systemLanguage), string.Empty);
                    }
                }
            }
            m_initialized = true;
            DebugLog("InitService() - " + m_products.Count + " products.");

            if (callback != null)
            {
                callback(true);
            }
        }

        public bool PurchaseEnabled()
        {
            return m_initialized;
        }

        public bool HasProductData(string itemId)
        {
            return itemId != null && m_products.ContainsKey(itemId);
        }

        public string GetProductPrice(string itemId)
        {
            ProductData product = GetProductData(itemId);
            // An unknown or null id gives empty text rather than null.
            return product != null ? product.FormattedPrice : string.Empty;
        }

        public ProductData GetProductData(string itemId)
        {
            ProductData product;
            if (itemId != null && m_products.TryGetValue(itemId, out product))
            {
                return product;
            }
            return null;
        }

        public bool PurchaseProduct(string ProductId, Action<TransactionInfo> callback)
        {
            // A refused purchase returns false and never calls the callback: the service is not
            // initialized, another purchase is pending, or the id is unknown.
            if (!m_initialized || m_waitingForPurchase || !HasProductData(ProductId))
            {
                DebugLog("PurchaseProduct() - cannot start a purchase of " + ProductId);
                return false;
            }

            m_waitingForPurchase = true;
            StartCoroutine(AnswerPurchase(ProductId, callback));
            return true;
        }

        public bool isWaitingForRequestProductResponse
        {
            // Products are known as soon as InitService runs, so no product request is ever
            // pending.
            get { return false; }
        }

        public bool isWaitingForPurchaseResponse
        {
            get { return m_waitingForPurchase; }
        }
		#endregion

		#region Private Methods
        // A store answers on a later frame; this one always answers that the purchase failed.
        private IEnumerator AnswerPurchase(string productId, Action<TransactionInfo> callback)
        {
            // Waiting one frame means the callback never runs inside the PurchaseProduct call that
            // started it.
            yield return null;

            // Cleared before the callback so that the callback can start another purchase.
            m_waitingForPurchase = false;
            DebugLog("PurchaseProduct() - " + productId + " failed: " + NO_BILLING_ERROR);
            if (callback != null)
            {
                callback(new TransactionInfo(productId, string.Empty, string.Empty, NO_BILLING_ERROR, TransactionStatus.Failed));
            }
        }

        private void DebugLog(string message)
        {
            // Logs only when InitService was given enableDebugLogging.
            if (m_debugLogging)
            {
                LogIt.Log("StubPurchaseService: " + message);
            }
        }
		#endregion
    }
}
