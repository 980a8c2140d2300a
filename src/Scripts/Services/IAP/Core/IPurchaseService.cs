/*
 * In-app purchase contract: initialize with product ids, a key and a logging flag, reporting
 * through a bool callback; then query prices and product data, and start purchases that return a
 * bool and pass TransactionInfo to a callback, while two flags expose pending requests.
 */
using System;
using UnityEngine.Purchasing;
using Prime31;

namespace QuameVio.Frameworks {
	public interface IPurchaseService : IService {
        void InitService(string[] ProductIds, string iapKey, bool enableDebugLogging, Action<bool> callback);
		bool PurchaseEnabled();
		bool HasProductData(string itemId);

		string GetProductPrice(string itemId);
		ProductData GetProductData(string itemId);

		bool PurchaseProduct(string ProductId, Action<TransactionInfo> callback);

		bool isWaitingForRequestProductResponse { get; }
		bool isWaitingForPurchaseResponse { get; }
	} // IPurchaseService interface
} // QuameVio.Frameworks namespace
