/*
 * Sets up an in-app store for a fixed set of consumable products and turns a purchase into a
 * reward call only after the purchase's verification result arrives or a wait runs out. Start
 * registers the catalog and starts store initialization; OnInitialized keeps the store controller
 * that Purchase needs, so Purchase must not be called before it. Purchase remembers the completion
 * callback and reward amount in fields, and ProcessPurchase reads them later. ProcessPurchase
 * subscribes to Analytics.onVerificationCompleted, starts the waiting coroutine, digs the order
 * data out of the receipt and passes it to Analytics.DDNA_Iap_Event, which starts that
 * verification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Sony
{
    public class DeeplinkPurchasing : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Stored by Purchase and called by RewardCoinsUponVerificationOrTimeout, so a newer
        /// Purchase call replaces the callback of one still in flight.
        /// </summary>
        Action onPurchaseComplete;

        bool didReceiveProducts;
        bool isPurchasing;

        /// <summary>
        /// ProcessPurchase gets only the product from the store, so the reward amount chosen in
        /// Purchase is kept here until then.
        /// </summary>
        int skuRewardAmount;
        string skuToPurchase;

        IStoreController controller;
        IExtensionProvider extensions;

        /// <summary>
        /// VERIFYING while the coroutine waits; the lambda that ProcessPurchase sets on
        /// Analytics.onVerificationCompleted overwrites it with PASSED or FAILED.
        /// </summary>
        PurchaseVerificationState purchaseState;

        private void Start()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add Products to the catalog
            builder.AddProduct("com.telbetra.smurfslostvillage.starterpack", ProductType.Consumable);
            builder.AddProduct("com.telbetra.smurfslostvillage.combo1", ProductType.Consumable);
            builder.AddProduct("com.telbetra.smurfslostvillage.combo2", ProductType.Consumable);
            builder.AddProduct("com.telbetra.smurfslostvillage.combo3", ProductType.Consumable);
            builder.AddProduct("com.telbetra.smurfslostvillage.whalepack1", ProductType.Consumable);
            builder.AddProduct("com.telbetra.smurfslostvillage.whalepack2", ProductType.Consumable);

            // Initialization is asynchronous: the result comes back to this listener through
            // OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // ready to recieve products and we are logged in with google
            this.controller = controller;
            this.extensions = extensions;
            didReceiveProducts = true;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError($"UnityIAP Initialization failed: " + error);
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.LogWarning($"Purchase failed for: {i.definition.id}\nReason: {p}");
            isPurchasing = false;
        }

        /// <summary>
        /// productId is only the part after the shared prefix, so "combo1" becomes the full catalog
        /// id; the outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public void Purchase(string productId, Action onComplete, int rewardAmount)
        {
            Debug.Log($"Attempting to purchase: {productId}");

            onPurchaseComplete = onComplete;
            skuRewardAmount = rewardAmount;

            string prefix = "com.telbetra.smurfslostvillage.";
            controller.InitiatePurchase(prefix + productId);
        }

#region MODIFIED_UNITY_IAP_CALLBACKS
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string productId = e.purchasedProduct.definition.id;
            Product purchasedProduct = e.purchasedProduct;
            Debug.Log($"IAP // ProcessPurchase: {productId}");

            // Subscribe for purchase verification result before starting a coroutine to reward coins
            purchaseState = PurchaseVerificationState.VERIFYING;
            // Plain assignment replaces any earlier subscriber, so only this purchase's state is
            // updated by the next verification result.
            Analytics.onVerificationCompleted = (PurchaseVerificationState x) => purchaseState = x;
            StartCoroutine(RewardCoinsUponVerificationOrTimeout(skuRewardAmount));

            string price = string.Empty;
            // Keeps only digit characters, so "$4.99" gives "499"; Analytics divides that by 100
            // to get 4.99 for revenue tracking and uses the digits as minor units.
            for (int i = 0; i < purchasedProduct.metadata.localizedPriceString.Length; i++)
            {
                if (char.IsNumber(purchasedProduct.metadata.localizedPriceString[i]))
                {
                    price += purchasedProduct.metadata.localizedPriceString[i];
                }
            }

            // The receipt is JSON whose Payload field is itself a JSON string, and that string
            // holds the order JSON and its signature, so it is decoded in three layers.
            Hashtable hashtable = (MiniJSON.jsonDecode(purchasedProduct.receipt) as Hashtable);
            string data = hashtable["Payload"].ToString();

            Hashtable hashtable2 = (MiniJSON.jsonDecode(data) as Hashtable);

            string signature = string.Empty;
            string json = string.Empty;

            if (hashtable2 != null)
            {
                if (hashtable2.ContainsKey("signature")) signature = hashtable2["signature"].ToString();
                if (hashtable2.ContainsKey("json")) json = hashtable2["json"].ToString();
            }

            Hashtable hashtable3 = (MiniJSON.jsonDecode(json) as Hashtable);
            // Only receipts whose order JSON has an orderId reach analytics; the rest are logged
            // as test transactions, and both paths still complete the purchase.
            if (hashtable3.ContainsKey("orderId"))
            {
                if (hashtable3["orderId"] != null)
                {
                    // The order JSON goes in as the receipt, from which Analytics reads
                    // purchaseToken for verification, and the signature goes in as the transaction
                    // id.
                    Analytics.DDNA_Iap_Event(purchasedProduct.definition.id, price, purchasedProduct.metadata.isoCurrencyCode, "coins", skuRewardAmount, json, signature);
                }
            }
            else
            {
                Debug.Log("Test transaction made, refusing analytics call.");
            }

            // Completes the store transaction at once; granting the reward is left to the
            // coroutine.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Polls once per frame until a result arrives or about five seconds of frame time have
        /// passed. FAILED ends without calling the callback; PASSED, a timeout, or any state
        /// Analytics does not report leads to the callback.
        /// </summary>
        IEnumerator RewardCoinsUponVerificationOrTimeout(int coinsToAward)
        {
            float timeout = 0f;
            while (purchaseState == PurchaseVerificationState.VERIFYING && timeout < 5f)
            {
                timeout += Time.deltaTime;
                yield return null;
            }

            if (purchaseState == PurchaseVerificationState.FAILED)
            {
                yield break;
            }

            isPurchasing = false;
            onPurchaseComplete();
            yield return null;
        }
        #endregion
    }
}
