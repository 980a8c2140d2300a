/*
 * Coin store popup that credits purchased coin packs to the player's inventory and saves it. A
 * store button click only marks the popup as busy: it shows the activity indicator and disables
 * every button. Success or outro clears that busy state. Success by product id credits coins at
 * once. Success by Product waits up to five seconds for a verification callback before crediting,
 * and also reports the purchase to analytics using fields parsed from the receipt. Both success
 * paths raise PurchaseSuccessful, and failures raise PurchaseFailed.
 */
using System;
using System.Collections;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Sony;

namespace QuameVio.Lannodex
{
	public class CoinStorePopup : ClosePopup
	{
		private bool m_isInTransaction;
		public event Action<string> PurchaseSuccessful;
		public event Action<string, PurchaseFailureReason> PurchaseFailed;
		public MivilinInventory inventory { get; set; }

		#region Event Handling
		/// <summary>
		/// Credits coins immediately without verification; a product id that maps to no positive
		/// quantity is logged and nothing is awarded.
		/// </summary>
		public void HandlePurchaseSuccess(string productId)
		{
			isInTransaction = false;
			int coinQuantity = 0;
			{
				coinQuantity = GameConstants.GetCoinQuantityForIap(productId, false);
			}
			
			if (coinQuantity <= 0)
			{
				LogIt.Error("CoinStorePopup", "Unable to match coin pack.");
				return;
			}
			
			// The save service is fetched from the inventory's own GameObject, so both must live
			// on the same object.
			inventory.AddCoins(coinQuantity, CoinEffector.BUYCOINS);
			var saveService = inventory.GetComponent<LannodexSaveService>();
			saveService.Save();

			Debug.LogWarning("We should confirm we have awarded the " + coinQuantity + " coin consumable at this point and announce back to IAP store.");
			if (PurchaseSuccessful != null)
				PurchaseSuccessful(productId);
		}

		/// <summary>
		/// Coins are not credited here: this method marks the purchase as verifying, registers the
		/// callback, and starts the coroutine that awards them.
		/// </summary>
		public void HandlePurchaseSuccess(Product p)
		{
			int coinQuantity = 0;
			{
				coinQuantity = GameConstants.GetCoinQuantityForIap(p.definition.id, false);
			}

			if (coinQuantity <= 0)
			{
				LogIt.Error("CoinStorePopup", "Unable to match coin pack.");
				return;
			}

			purchaseState = PurchaseVerificationState.VERIFYING;
			// Assigning with "=" replaces any handler from an earlier purchase, so only the latest
			// purchase receives the verification result.
			Sony.Analytics.onVerificationCompleted = (x) => { purchaseState = x; };
			StartCoroutine(RewardCoinsUponVerificationOrTimeout(coinQuantity, p.definition.id));
			
			//Send the data to Deltadna
			string priceString = string.Empty;
			// Keeps only numeric characters of the localized price, so "$4.99" becomes "499".
			for (int i = 0; i < p.metadata.localizedPriceString.Length; i++)
			{
				if (char.IsNumber(p.metadata.localizedPriceString[i]))
				{
					priceString += p.metadata.localizedPriceString[i];
				}
			}
			
			string transactionReceiptDataRaw = p.receipt;
			// The receipt is decoded in layers: the top-level JSON holds "Payload", which is
			// itself JSON holding "signature" and "json", and "json" is decoded once more.
			Hashtable data1 = MiniJSON.jsonDecode(transactionReceiptDataRaw) as Hashtable;
			string payload = data1["Payload"].ToString();
			Hashtable data2 = MiniJSON.jsonDecode(payload) as Hashtable;
			string signature = string.Empty;
			string receipt = string.Empty;
			if(data2 != null)
			{
				if (data2.ContainsKey("signature"))
				{
					signature = data2["signature"].ToString();
					
				}
				if (data2.ContainsKey("json"))
				{
					receipt = data2["json"].ToString();
				}
			}
			
			Hashtable data = MiniJSON.jsonDecode(receipt) as Hashtable;
			// Only a decoded receipt with a non-null "orderId" is sent to analytics; otherwise it
			// is treated as a test transaction and only logged.
			if(data != null && data.ContainsKey("orderId"))
			{
				if(data["orderId"] != null)
				{
					Analytics.DDNA_Iap_Event(p.definition.id, priceString, p.metadata.isoCurrencyCode, "coins", coinQuantity, receipt, signature);
				}
			}
			else
			{
				Debug.Log("Test transaction made, refusing analytics call.");
			}
			
			Debug.LogWarning("We should confirm we have awarded " + coinQuantity + " coin consumable at this point.");
		}
		
		/// <summary>
		/// Waits while the state is VERIFYING, up to 5 seconds of accumulated frame time. Only an
		/// explicit FAILED result withholds the coins; a timeout or any other state still awards
		/// them and raises PurchaseSuccessful.
		/// </summary>
		System.Collections.IEnumerator RewardCoinsUponVerificationOrTimeout(int coinsToAward,string unityProductId)
		{
			float timeout = 0.0f;
			while(purchaseState == PurchaseVerificationState.VERIFYING && timeout < 5.0f)
			{
				timeout += Time.deltaTime;
				yield return null;
			}
			if(purchaseState == PurchaseVerificationState.FAILED)
			{
				m_isInTransaction = false;
				yield break;
			}
			else
			{
				m_isInTransaction = false;
				inventory.AddCoins(coinsToAward, CoinEffector.BUYCOINS);
				inventory.GetComponent<LannodexSaveService>().Save();
				if (PurchaseSuccessful != null)
				{
					PurchaseSuccessful(unityProductId);
				}
			}
			yield return null;
		}
		/// <summary>
		/// Shared by the success handler, the verification callback and the reward coroutine.
		/// </summary>
		PurchaseVerificationState purchaseState;
		string unityProductIdJustPurchased;
		public void HandlePurchaseFailure(Product p, PurchaseFailureReason r)
		{
			Debug.LogWarning("Failed to purchase " + p + ". We received reason " + r);
			if (PurchaseFailed != null)
				PurchaseFailed(p.definition.id, r);
		}
		
		/// <summary>
		/// Walks the first six banner slots, so both GameConstants.StoreBannerInfos and saleBanners
		/// need at least six entries.
		/// </summary>
		public void UpdateStoreBanners()
		{
			string currentLanguage = Frameworks.Localization.Localization.GetLanguageEnum().ToString().ToUpper();
			for(int i = 0; i < 6; i++)
			{
				string bannerType = GameConstants.StoreBannerInfos[i];
				if(bannerType != "NONE") //None indicates we turn off the sale, so don't set a texture for it.
				{
					saleBanners[i].gameObject.SetActive(true);
					// The texture path is "SaleBadges/<LANGUAGE>/<banner name>", with the current
					// language enum name in upper case.
					saleBanners[i].texture = Resources.Load<Texture>("SaleBadges/" + currentLanguage + "/" + bannerType);
				}
			}
		}
		#endregion

		#region PopupAnimatorLifecycle
		/// <summary>
		/// Buttons are hidden after the base intro starts and reappear when the intro ends.
		/// </summary>
		protected override void OnIntroStart()
		{
			base.OnIntroStart();
			//Turn the buttons off until we move into intro mode
			for (int i = 0; i < m_buttons.Length; ++i)
				m_buttons[i].gameObject.SetActive(false);
		}

		protected override void OnIntroEnd()
		{
			//Turn them all back on!
			for (int i = 0; i < m_buttons.Length; ++i)
			{
				m_buttons[i].gameObject.SetActive(true);
				// The click listener is added on each intro end and removed on outro start, which
				// keeps one registration per showing.
				m_buttons[i].onClick.AddListener(HandleButtonClick);
			}
			UpdateStoreBanners();
			CheckAndReportIfIapNotReady();
			base.OnIntroEnd();
		}

		/// <summary>
		/// Only logs the first missing store component it finds; it does not block purchases or
		/// hide buttons.
		/// </summary>
		private void CheckAndReportIfIapNotReady()
		{
			if (IAPButton.IAPButtonStoreManager.Instance == null)
			{
				LogIt.Error(this, "null IAPButtonStoreManager.Instance");
				return;
			}
			
			if (IAPButton.IAPButtonStoreManager.Instance.StoreController == null)
			{
				LogIt.Error(this, "null StoreController");
				return;
			}

			if (IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider == null)
			{
				LogIt.Error(this, "null ExtensionProvider");
				return;
			}
		}

		protected override void OnOutroStart()
		{
			// The busy state is reset inside the loop, so it is cleared only when at least one
			// button is assigned.
			for (int i = 0; i < m_buttons.Length; ++i)
			{
				//Reset the transaction
				isInTransaction = false;

				//Remove the event handler
				m_buttons[i].onClick.RemoveListener(HandleButtonClick);

				//Turn off the buttons
				m_buttons[i].gameObject.SetActive(false);
			}
			base.OnOutroStart();
		}
		#endregion

		#region Serialized Private Fields
		[SerializeField]
		private Button[]	m_buttons;
		[SerializeField]
		private RawImage[]	saleBanners;
		#endregion

		/// <summary>
		/// Setting this also shows or hides the device activity indicator and toggles every
		/// button's interactable flag.
		/// </summary>
		private bool isInTransaction
		{
			get { return m_isInTransaction; }
			set
			{
				m_isInTransaction = value;
				if (m_isInTransaction)
				{
					Handheld.StartActivityIndicator();
					DisableAllButtons();
				}
				else
				{
					Handheld.StopActivityIndicator();
					EnableAllButtons();
				}
			}
		}

		private void Start()
		{
            // Sets the Android activity indicator style used by the busy state.
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		}

		private void EnableAllButtons()
		{
			for (int i = 0; i < m_buttons.Length; ++i)
				m_buttons[i].interactable = true;
		}

		private void DisableAllButtons()
		{
			for (int i = 0; i < m_buttons.Length; ++i)
				m_buttons[i].interactable = false;
		}

		/// <summary>
		/// Only marks the popup busy; while it is already busy, further clicks change nothing.
		/// </summary>
		private void HandleButtonClick()
		{
			if (!isInTransaction)
			{
				isInTransaction = true;
			}
		}
	}
}
