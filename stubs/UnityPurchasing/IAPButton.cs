// Stand-in for Unity IAP's Codeless IAP button (UnityEngine.Purchasing.IAPButton and its
// IAPButton.IAPButtonStoreManager): a purchase button for one product. In Start it hooks the Button on its
// GameObject (a click buys the product) and registers with the store manager. The manager is the one store
// listener of all buttons: made on first use, it initializes Unity IAP (the stand-in) with the products of the
// IAPButtons that exist then, and adds a later button's product to its store. Results go to the buttons of the
// product: onPurchaseComplete(product) on a paid purchase (ProcessPurchase answers Complete), onPurchaseFailed
// (product, reason) otherwise; the game's prefabs wire these events to CoinStorePopup.HandlePurchaseSuccess /
// HandlePurchaseFailure (the start wires them in its scenes). Nothing in src/ calls onPurchaseComplete,
// onPurchaseFailed or PurchaseProduct; they are the button's prefab-facing side.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
	public class IAPButton : MonoBehaviour
	{
		public string productId;
		public UnityEvent<Product> onPurchaseComplete = new UnityEvent<Product>();
		public UnityEvent<Product, PurchaseFailureReason> onPurchaseFailed = new UnityEvent<Product, PurchaseFailureReason>();

		void Start()
		{
			var button = GetComponent<Button>();
			if (button != null)
			{
				button.onClick.AddListener(PurchaseProduct);
			}
			IAPButtonStoreManager.Instance.AddButton(this);
		}

		void OnDestroy()
		{
			IAPButtonStoreManager.instance?.RemoveButton(this);
		}

		/// <summary>Buys the product (what a click on the button does).</summary>
		public void PurchaseProduct()
		{
			if (IAPButtonStoreManager.Instance.StoreController == null)
			{
				Debug.LogError("Purchase failed because Purchasing was not initialized correctly");
				onPurchaseFailed.Invoke(new Product(productId), PurchaseFailureReason.PurchasingUnavailable);
				return;
			}
			IAPButtonStoreManager.Instance.StoreController.InitiatePurchase(productId);
		}

		public class IAPButtonStoreManager : IStoreListener
		{
			internal static IAPButtonStoreManager instance;
			readonly List<IAPButton> buttons = new List<IAPButton>();

			public static IAPButtonStoreManager Instance
			{
				get
				{
					if (instance == null)
					{
						instance = new IAPButtonStoreManager();
						instance.Initialize(UnityPlayer.Objects().SelectMany(g => g.GetComponents<IAPButton>()).Select(b => b.productId));
					}
					return instance;
				}
			}

			public IStoreController StoreController { get; private set; }
			public IExtensionProvider ExtensionProvider { get; private set; }

			void Initialize(IEnumerable<string> productIds)
			{
				var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
				foreach (var id in productIds)
				{
					builder.AddProduct(id, ProductType.Consumable);
				}
				UnityPurchasing.Initialize(this, builder);
			}

			internal void AddButton(IAPButton button)
			{
				if (!buttons.Contains(button))
				{
					buttons.Add(button);
				}
				if (StoreController is StandInStoreController store)
				{
					store.AddProduct(button.productId);
				}
				else if (!string.IsNullOrEmpty(button.productId))
				{
					Initialize(buttons.Select(b => b.productId));
				}
			}

			internal void RemoveButton(IAPButton button)
			{
				buttons.Remove(button);
			}

			public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
			{
				StoreController = controller;
				ExtensionProvider = extensions;
			}

			public void OnInitializeFailed(InitializationFailureReason error)
			{
				Debug.LogError("Purchasing failed to initialize. Reason: " + error);
			}

			public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
			{
				foreach (var button in Live(e.purchasedProduct))
				{
					button.onPurchaseComplete.Invoke(e.purchasedProduct);
				}
				return PurchaseProcessingResult.Complete;
			}

			public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
			{
				foreach (var button in Live(product))
				{
					button.onPurchaseFailed.Invoke(product, reason);
				}
			}

			IAPButton[] Live(Product product)
			{
				buttons.RemoveAll(b => !b);
				return buttons.Where(b => b.productId == product.definition.id).ToArray();
			}
		}
	}
}
