/*
 * Runs the collection screen's HUD. It creates the coin counter, points the play button at the
 * next level, and turns coin, heart and play button events into popups opened through the popup
 * service. Play launches the gameplay scene when hearts remain; otherwise it opens the no-hearts
 * popup. That popup can refill hearts with coins, grant one heart after a rewarded video, or send
 * the player to a coin store whose close returns to it. The store, purchase result and refill
 * popups attach their handlers on open and detach them on close, while InputLocker gates most
 * entry points globally.
 */
using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using UnityEngine;
using UnityEngine.Purchasing;

namespace QuameVio.Lannodex
{
    public class CollectionHudManager : MonoBehaviour
    {
        /// <summary>
        /// Raised just before a level launch; it does not fire on the coming-soon or no-hearts
        /// paths.
        /// </summary>
        public event Action GoingToGameplayStarted;

        public BonusMissionHud bonusMissionHud { get { return m_bonusMissionHud; } }
        public MainMissionHud mainMissionHud { get { return m_mainMissionHud; } }

        private RewardedVideoAttachment m_rewardedVideoAttachment;
        /// <summary>
        /// Found lazily in the scene. Unity's null check also treats a destroyed attachment as
        /// missing, so the lookup runs again in that case.
        /// </summary>
        private RewardedVideoAttachment rewardedVideoAttachment
        {
            get
            {
                if(m_rewardedVideoAttachment == null)
                {
                    m_rewardedVideoAttachment = FindObjectOfType<RewardedVideoAttachment>();
                }
                return m_rewardedVideoAttachment;
            }
        }
        
        private bool m_isGameLaunching;
        /// <summary>
        /// Set when a level launch begins and read by callers through this property.
        /// </summary>
        public bool IsGameLaunching {  get { return m_isGameLaunching; } }

        /// <summary>
        /// Read from the constants on every access, so a changed HEART_COST applies at the next
        /// check.
        /// </summary>
        private int m_refillHeartCoinPrice { get { return GameConstants.GetInt("HEART_COST"); } }

        [SerializeField]
		private LannodexSaveService   m_saveService;
		[SerializeField]
		private MivilinInventory      m_inventory;
		[SerializeField]
		private PopupService        m_popupService;
		[SerializeField]
		private HeartService        m_heartService;
		[SerializeField]
		private CoinCountHud        m_coinCountPrefab;
		[SerializeField]
		private Transform           m_coinCountParent;
		[SerializeField]
		private HeartCounter        m_heartCounter;
		[SerializeField]
		private PlayButtonHud       m_playButtonHud;
		[SerializeField]
		private BonusMissionHud     m_bonusMissionHud;
        [SerializeField]
		private MainMissionHud      m_mainMissionHud;
		[SerializeField]
        private IconDatabase        m_iconDatabase;
        
		private CoinCountHud        m_coinCountHud;

		//Whether the player has made a purchase since the coin store was opened.
		private bool                didMakePurchaseInCoinStore;

		private ConfirmPopup m_comingSoonPopup;

		const string gameplaySceneName = "LannodexGameplay";
		
		/// <summary>
		/// Awake runs before OnEnable, so the counter exists when OnEnable subscribes to it.
		/// Passing false keeps the prefab's local layout under the parent rather than its world
		/// position.
		/// </summary>
		private void Awake()
        {
            LogIt.Log ( "Instantiating CoinCountHud." );
			m_coinCountHud = Instantiate(m_coinCountPrefab, m_coinCountParent, false);
		}

        private void Start()
        {
            m_coinCountHud.inventory = m_inventory;

            // Turns the saved zero-based index of the highest completed level into the one-based
            // number of the next level: index 4, the fifth level, gives 6.
            m_playButtonHud.level = m_saveService.playerData.highestLevelCompletedIndex + 2;
        }

        /// <summary>
        /// Every subscription here is mirrored in OnDisable, so a disabled HUD stops receiving
        /// button events.
        /// </summary>
        private void OnEnable()
        {
            m_coinCountHud.CoinShopRequested += HandleCoinShopRequested;
            m_heartCounter.BuyMoreHeartsRequested += OpenBuyHeartRefillPopup;
            m_playButtonHud.PlayGameplayRequested += HandleGameplayRequested;
        }

        private void OnDisable()
        {
            m_coinCountHud.CoinShopRequested -= HandleCoinShopRequested;
            m_heartCounter.BuyMoreHeartsRequested -= OpenBuyHeartRefillPopup;
            m_playButtonHud.PlayGameplayRequested -= HandleGameplayRequested;
        }

        public void PlayCoinCollectAnim()
        {
            m_coinCountHud.PlayCoinCollectAnim();
        }
        #region Buttons

        //these methods handle the buttons that are only on the HUD.

        
		#region PressPlayButton

		// for FTUE
		private ConfirmPopup m_ftuePlayPopup;
		/// <summary>
		/// Confirming leads straight into HandleGameplayRequested, which removes this handler once
		/// the request gets past the max-level check.
		/// </summary>
		public void OpenFTUEPlayButtonPopup()
		{
			m_ftuePlayPopup = m_popupService.GetPopup<ConfirmPopup>("PressPlayFTUE");
			m_ftuePlayPopup.ConfirmEvent += HandleGameplayRequested;
			m_popupService.OpenPopup(m_ftuePlayPopup);
		}

		#endregion

        #region Coin Shop

        public void HandleCoinShopRequested()
		{
			if (InputLocker.IsLocked(InputLocker.Inputs.OTHER))
			{
				return;
			}

			// Locks all input while the store is open; CloseCoinStorePopup resets it.
			InputLocker.allowedInputs = InputLocker.Inputs.NONE;
            CoinStorePopup popup = m_popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
			popup.inventory = m_inventory;
			popup.CloseEvent += CloseCoinStorePopup;
			popup.PurchaseSuccessful += HandlePurchaseSuccessful;
			popup.PurchaseFailed += HandlePurchaseFailed;
			m_popupService.OpenPopup(popup);

			//Because I need opening to happen before sending the inApp.
			Sony.Analytics.DDNA_Basic_Event ( "collection_coinShopOpened" );

			// The trigger carries the saved coin total as a string parameter.
			string triggerName = "iam.shop.opened";
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("coins", m_saveService.playerData.coins.ToString());

			Sony.SonyGames.FireInAppMessageTrigger(triggerName, parameters);

            // Cleared here and set by HandlePurchaseSuccessful, so CloseCoinStorePopup can tell
            // whether this store visit ended without a purchase.
            didMakePurchaseInCoinStore = false;
		}


        private void HandlePurchaseSuccessful(string iapId)
        {
            // Set before CloseCoinStorePopup runs, so the closed-without-purchase trigger is not
            // fired for this visit.
            didMakePurchaseInCoinStore = true;
            LogIt.Warn("We should show a coin award sequence.");

            CloseCoinStorePopup();
            OpenPurchaseSuccessPopup( iapId );
		}

        private void OpenPurchaseSuccessPopup(string iapId)
		{
            PurchaseSuccessPopup popup = m_popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
			popup.CloseEvent += CloseCoinPurchaseSuccessPopup;
			// The quantity comes from the constants table for the purchased IAP id; the int
			// overload below takes a known amount instead.
			popup.quantity = GameConstants.GetCoinQuantityForIap(iapId, false);
			popup.productIcon = m_iconDatabase.GetIcon(BoosterType.CoinsSingle);
			m_popupService.OpenPopup(popup);
		}

        /// <summary>
        /// For callers that already know how many coins were granted; it shows the same popup and
        /// icon as the IAP overload.
        /// </summary>
        public void OpenPurchaseSuccessPopup(int quantityRewarded)
        {
            PurchaseSuccessPopup popup = m_popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
            popup.CloseEvent += CloseCoinPurchaseSuccessPopup;
            popup.quantity = quantityRewarded;
            popup.productIcon = m_iconDatabase.GetIcon(BoosterType.CoinsSingle);
            m_popupService.OpenPopup(popup);
        }

		/// <summary>
		/// Looks the popup up by key, so it detaches from whichever overload opened it.
		/// </summary>
		private void CloseCoinPurchaseSuccessPopup()
		{
			PurchaseSuccessPopup popup = m_popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
			popup.CloseEvent -= CloseCoinPurchaseSuccessPopup;
			m_popupService.ClosePopup(popup);
		}

		/// <summary>
		/// Closes the store before opening the failure popup. didMakePurchaseInCoinStore is still
		/// false at this point, so the close fires the without-purchase trigger.
		/// </summary>
		private void HandlePurchaseFailed(string iapId, PurchaseFailureReason failReason)
        {
			LogIt.Log("CollectionHudManager was told that purchasing iapId " + iapId + " failed because " + failReason);

			CloseCoinStorePopup();
			OpenPurchaseFailedPopup();
		}


		private void OpenPurchaseFailedPopup()
		{
			ExtraClosePopup popup = m_popupService.GetPopup<ExtraClosePopup>("PurchaseFailPopup");
			popup.CloseEvent += ClosePurchaseFailedPopup;
			m_popupService.OpenPopup(popup);
		}

		private void ClosePurchaseFailedPopup()
		{
			ExtraClosePopup popup = m_popupService.GetPopup<ExtraClosePopup>("PurchaseFailPopup");
			popup.CloseEvent -= ClosePurchaseFailedPopup;
			m_popupService.ClosePopup(popup);
		}

		/// <summary>
		/// The normal and no-hearts store flows use the same popup key, so both handler sets are
		/// removed here. Removing a handler that was never attached has no effect.
		/// </summary>
		private void CloseCoinStorePopup()
		{
			InputLocker.Reset();
			
            CoinStorePopup popup = m_popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
			popup.CloseEvent -= CloseCoinStorePopup;
			popup.PurchaseFailed -= HandlePurchaseFailed;
            popup.PurchaseSuccessful -= HandlePurchaseSuccessful;
			popup.CloseEvent -= HandleCoinStoreNoHeartsCloseEvent;
			popup.PurchaseFailed -= HandleCoinStoreNoHeartsPurchaseFailed;
			popup.PurchaseSuccessful -= HandleCoinStoreNoHeartsPurchaseSuccessful;
			m_popupService.ClosePopup(popup);

			// Resets the shared deeplink flag on every store close.
			Sony.Deeplinks.deeplinkPopupOpen = false;

			Sony.Analytics.DDNA_Basic_Event ( "collection_coinShopClosed" );
			if (!didMakePurchaseInCoinStore) 
			{
				Sony.SonyGames.FireInAppMessageTrigger("iam.shop.closedWithoutPurchase", null);
			}
		}

		#endregion

		#region HandleGameplayRequested
		//This is the largest interconnection of play. So many popups and things connect here....


		public void HandleGameplayRequested()
		{
			if (InputLocker.IsLocked(InputLocker.Inputs.PLAY_LEVEL))
			{
				return;
			}

			// Levels beyond MAX_LEVELS_ALLOWED_TO_PLAY get a coming-soon popup instead: with a
			// limit of 100, level 101 stops here while level 100 plays on. The FTUE handler stays
			// attached on this path.
			if (m_playButtonHud.level > GameConstants.GetInt("MAX_LEVELS_ALLOWED_TO_PLAY"))
			{
                m_comingSoonPopup = m_popupService.GetPopup<ConfirmPopup>("ComingSoonPopup");
				m_comingSoonPopup.ConfirmEvent += HandleConfirmComingSoonEvent;
				m_popupService.OpenPopup(m_comingSoonPopup);
				return;
			}
				
			// Detaches the FTUE confirm so that later confirms of that popup do not start play
			// again.
			if ( m_ftuePlayPopup != null )
			{
				m_ftuePlayPopup.ConfirmEvent -= HandleGameplayRequested;
			}

			if (m_heartService.heartsRemaining > 0)
			{
				if (GoingToGameplayStarted != null)
				{
					GoingToGameplayStarted();
				}

				m_isGameLaunching = true;
				// levelIndex is zero-based, while the level database is queried with the one-based
				// number: level 6 launches with levelIndex 5 and GetLevelData(6).
				BaseGameInitializer.SetLevelConfiguration("levelIndex", m_playButtonHud.level -1);

                LannodexLevelData ldata = LevelDatabase.GetLevelData(m_playButtonHud.level);
                BaseGameInitializer.PlayLevelWithMapZoom(gameplaySceneName, ldata);
				
                Sony.Analytics.DDNA_Basic_Event ( "collection_play" );
			}
			else
			{
				OpenNoHeartsPopup();
                Sony.Analytics.DDNA_Basic_Event("collection_play_noHearts");
			}
		}

		private void HandleConfirmComingSoonEvent()
		{
			m_comingSoonPopup.ConfirmEvent -= HandleConfirmComingSoonEvent;
			m_popupService.ClosePopup(m_comingSoonPopup);
		}

		private void OpenNoHeartsPopup()
		{
			NoHeartsPopup popup = m_popupService.GetPopup<NoHeartsPopup>("NoHeartsPopup");
			popup.ConfirmEvent += HandleNoHeartsConfirmHeartSale;
			popup.CancelEvent += HandleNoHeartsCancelEvent;
			// The popup gets its timer text through this delegate; CloseNoHeartsPopup clears it.
			popup.prettyHeartTimerDelegate = PrettyHeartTime;
			// The coin count is a snapshot taken when the popup opens.
			popup.playerCoinCount = m_inventory.coinCount;
			m_popupService.OpenPopup(popup);
            
            // The rewarded-video button is attached only when a video for the out-of-hearts
            // placement is ready. CloseNoHeartsPopup removes its watched handler again.
            if (Sony.Advertising.IsVideoReadyAndAvailable(Sony.AdLocation.OUTOFHEARTS))
            {
                rewardedVideoAttachment.onVideoWatched += HandleRewardedVideoWatched;
                rewardedVideoAttachment.placement = Sony.AdLocation.OUTOFHEARTS;
                rewardedVideoAttachment.Attach(popup.attachPoint, "HEART"); //Hardcoding is ok as long as we only watch videos to get hearts
            }
        }

        /// <summary>
        /// Sets the flag before reusing the sale handler, which then grants one heart without
        /// charging coins.
        /// </summary>
        private void HandleRewardedVideoWatched()
        {
            isRewardingFreeHeart = true;
            HandleNoHeartsConfirmHeartSale();
        }

        private void HandleNoHeartsCancelEvent()
		{
			CloseNoHeartsPopup();
		}

		private void CloseNoHeartsPopup()
		{
			NoHeartsPopup popup = m_popupService.GetPopup<NoHeartsPopup>("NoHeartsPopup");
			popup.ConfirmEvent -= HandleNoHeartsConfirmHeartSale;
			popup.CancelEvent -= HandleNoHeartsCancelEvent;
			popup.prettyHeartTimerDelegate = null;

            rewardedVideoAttachment.onVideoWatched -= HandleRewardedVideoWatched;
            rewardedVideoAttachment.Detach();

            m_popupService.ClosePopup(popup);
		}

        /// <summary>
        /// Set only by a watched video and cleared once that video's heart has been granted.
        /// </summary>
        private bool isRewardingFreeHeart = false;
        private void HandleNoHeartsConfirmHeartSale()
		{
			CloseNoHeartsPopup();

			// Without a watched video, too few coins sends the player to the coin store. With a
			// price of 100, 50 coins opens the store, while 150 coins spends 100 and fills all
			// hearts. A watched video skips the coin check and adds a single heart.
			if (m_inventory.coinCount < m_refillHeartCoinPrice && !isRewardingFreeHeart)
			{
				OpenCoinStorePopupForNoHearts();
				Sony.SonyGames.FireInAppMessageTrigger("iam.shop.noCoinsPopup", null);
			}
			else
			{
                if (!isRewardingFreeHeart)
                {
                    Sony.Analytics.DDNA_Lives_Event(LifeEffector.PURCHASED);
                    m_inventory.RemoveCoins(m_refillHeartCoinPrice, CoinEffector.BUYHEARTS);
                    m_heartService.FillHearts();
                }
                else
                {
                    Sony.Analytics.DDNA_Lives_Event(LifeEffector.VIDEO);
                    m_heartService.AddHeart();
                    isRewardingFreeHeart = false;
                }
						// Saves after either grant so the coin and heart changes persist.
						m_saveService.Save(null);
			}
		}

		/// <summary>
		/// Unlike HandleCoinShopRequested, this path checks the network first, does not lock input
		/// and attaches the no-hearts handlers, so closing this store reopens the no-hearts popup.
		/// </summary>
		private void OpenCoinStorePopupForNoHearts()
        {
            NetworkReachability internetReachability = Application.internetReachability;
			bool noInternet = (internetReachability == NetworkReachability.NotReachable);

			LogIt.Log(Time.frameCount + " Got noInternet: " + noInternet + ". internetReachability: " + internetReachability + ". ConstantsLoaded: " + GameConstants.ConstantsLoaded);

			if (noInternet)
			{
				NetworkServiceErrorHandler.CallGenericNoInternetEvent ( null );
				return;
            }


            CoinStorePopup coinStorePopup = m_popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
			coinStorePopup.CloseEvent += HandleCoinStoreNoHeartsCloseEvent;
			coinStorePopup.inventory = m_inventory;
			coinStorePopup.PurchaseFailed += HandleCoinStoreNoHeartsPurchaseFailed;
			coinStorePopup.PurchaseSuccessful += HandleCoinStoreNoHeartsPurchaseSuccessful;
			m_popupService.OpenPopup(coinStorePopup);

			string triggerName = "iam.shop.opened_noHearts";
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("coins", m_saveService.playerData.coins.ToString());

			Sony.SonyGames.FireInAppMessageTrigger(triggerName, parameters);
		}

		/// <summary>
		/// A purchase closes the store and shows the success popup; the no-hearts popup is not
		/// reopened here.
		/// </summary>
		private void HandleCoinStoreNoHeartsPurchaseSuccessful(string iapKey)
		{
			CloseCoinStorePopup();
            OpenPurchaseSuccessPopup( iapKey );
		}

		/// <summary>
		/// Unlike the normal store flow, the store stays open and the failure popup opens over it.
		/// </summary>
		private void HandleCoinStoreNoHeartsPurchaseFailed(string iapId, PurchaseFailureReason failureReason)
		{
			OpenPurchaseFailedPopup();
		}

		/// <summary>
		/// Closing the store from the no-hearts flow brings the no-hearts popup back.
		/// </summary>
		private void HandleCoinStoreNoHeartsCloseEvent()
		{
			CloseCoinStorePopup();
			OpenNoHeartsPopup();
		}

		/// <summary>
		/// When there is no time until the next heart, the text shown is "MAX".
		/// </summary>
		private string PrettyHeartTime()
		{
			TimeSpan? timeSpan = m_heartService.timeUntilNextHeart;
			return timeSpan != null ? m_heartService.timeUntilNextHeart.Value.ToPrettyString() : "MAX";
		}

		#endregion

		#region BuyHeartRefillPopup

		private void OpenBuyHeartRefillPopup()
		{
			if (InputLocker.IsLocked(InputLocker.Inputs.OTHER))
			{
				return;
			}

			BuyHeartRefillPopup popup = m_popupService.GetPopup<BuyHeartRefillPopup>("BuyHeartRefillPopup");
			// Each handler is removed before it is added, so reopening the popup never doubles a
			// subscription.
			popup.ConfirmEvent -= AttemptBuyHearts;
			popup.ConfirmEvent += AttemptBuyHearts;
			popup.CancelEvent -= CloseBuyHeartRefillPopup;
			popup.CancelEvent += CloseBuyHeartRefillPopup;
			// Passes the saved coin total and the current HEART_COST for display.
			popup.UpdatePlayerCoins(m_saveService.playerData.coins, GameConstants.GetInt("HEART_COST"));
			m_popupService.OpenPopup(popup);
		}

		private void CloseBuyHeartRefillPopup()
		{
			BuyHeartRefillPopup popup = m_popupService.GetPopup<BuyHeartRefillPopup>("BuyHeartRefillPopup");
			popup.ConfirmEvent -= AttemptBuyHearts;
			popup.CancelEvent -= CloseBuyHeartRefillPopup;
			m_popupService.ClosePopup(popup);
		}

		private void AttemptBuyHearts()
		{
			int cost = GameConstants.GetInt("HEART_COST");
			if (m_inventory.coinCount >= cost)
			{
				m_inventory.RemoveCoins(cost, CoinEffector.BUYHEARTS);

				// Adds only the missing hearts: with 5 max and 2 remaining, 3 are added. If
				// remaining exceeds the max, the count is negative and the loop adds none.
				int heartsToAdd = Mathf.Min(m_heartService.maxHearts, m_heartService.maxHearts - m_heartService.heartsRemaining);
				for (int i = 0; i < heartsToAdd; i++)
				{
					m_heartService.AddHeart();
				}

				m_saveService.Save(null);
				CloseBuyHeartRefillPopup();
			}
			else
			{
				LogIt.Warn("Not enough coins! Need to show coin store popup!");
				OpenCoinStorePopupForNoHearts();
			}
		}

		#endregion

		#endregion
	}
}
