// Stand-in for Unity IAP (UnityEngine.Purchasing): billing that answers unpaid. UnityPurchasing.Initialize
// configures the products the ConfigurationBuilder names (none: OnInitializeFailed(NoProductsAvailable)); the
// store has no price list, so the prices and currency codes are empty. Every purchase FAILS with
// OnPurchaseFailed(product, PaymentDeclined) (an id the store was not configured with: ProductUnavailable; an
// IAPButton whose store could not initialize: PurchasingUnavailable).
// Only a test's own call may make it pay: StandInStore.PayNextPurchase() makes the next purchase of a configured
// product succeed, once: the product gets a receipt and ProcessPurchase is called. The receipt has Unity IAP's
// shape, {"Store", "TransactionID", "Payload"}, the Payload a Google Play one, {"json", "signature"}, whose json
// has packageName, productId, purchaseTime, purchaseState and purchaseToken but no orderId (a test purchase) and
// an empty signature. Initialization and purchase results are given at once, inside the call, each through
// UnityPlayer.Guard.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ProductUnavailable,
		PaymentDeclined
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public class ProductDefinition
	{
		public string id { get; }

		internal ProductDefinition(string id)
		{
			this.id = id;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; } = "";
		public string isoCurrencyCode { get; } = "";
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>The receipt of the product's last paid purchase; null before one.</summary>
		public string receipt { get; internal set; }

		internal Product(string id)
		{
			definition = new ProductDefinition(id);
		}

		public override string ToString()
		{
			return definition.id;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider
	{
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<string> productIds = new List<string>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!string.IsNullOrEmpty(id) && !productIds.Contains(id))
			{
				productIds.Add(id);
			}
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.productIds.Count == 0)
			{
				UnityPlayer.Guard(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
				return;
			}
			var store = new StandInStoreController(listener, builder.productIds);
			UnityPlayer.Guard(() => listener.OnInitialized(store, store));
		}
	}

	/// <summary>The stand-in store's payment desk. It declines every payment unless a test has called
	/// PayNextPurchase.</summary>
	public static class StandInStore
	{
		static bool payNext;

		/// <summary>Test hook: the next purchase of a configured product is paid (once).</summary>
		public static void PayNextPurchase()
		{
			payNext = true;
		}

		internal static bool TakePayment()
		{
			bool paid = payNext;
			payNext = false;
			return paid;
		}
	}

	internal class StandInStoreController : IStoreController, IExtensionProvider
	{
		readonly IStoreListener listener;
		readonly List<Product> products;

		internal StandInStoreController(IStoreListener listener, IEnumerable<string> productIds)
		{
			this.listener = listener;
			products = productIds.Select(id => new Product(id)).ToList();
		}

		internal void AddProduct(string id)
		{
			if (!string.IsNullOrEmpty(id) && products.All(p => p.definition.id != id))
			{
				products.Add(new Product(id));
			}
		}

		public void InitiatePurchase(string productId)
		{
			var product = products.FirstOrDefault(p => p.definition.id == productId);
			if (product == null)
			{
				Debug.LogWarning("Unity IAP: unable to purchase unknown product with id: " + productId);
				UnityPlayer.Guard(() => listener.OnPurchaseFailed(new Product(productId), PurchaseFailureReason.ProductUnavailable));
				return;
			}
			if (!StandInStore.TakePayment())
			{
				UnityPlayer.Guard(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
				return;
			}
			product.receipt = Receipt(product);
			UnityPlayer.Guard(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
		}

		static string Receipt(Product product)
		{
			var token = Guid.NewGuid().ToString("N");
			var purchase = new JObject
			{
				["packageName"] = Application.identifier,
				["productId"] = product.definition.id,
				["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				["purchaseState"] = 0,
				["purchaseToken"] = token,
			};
			var payload = new JObject { ["json"] = purchase.ToString(Formatting.None), ["signature"] = "" };
			var receipt = new JObject { ["Store"] = "StandIn", ["TransactionID"] = token, ["Payload"] = payload.ToString(Formatting.None) };
			return receipt.ToString(Formatting.None);
		}
	}
}
