/*
 * Runs the gameplay HUD for a bubble shooter level. Init stores the shooter, runs Setup to
 * configure the child HUDs, then runs Bind to subscribe to shooter, board, super meter and booster
 * button events; UnBind removes those subscriptions. A booster button press either spends one held
 * booster and applies it to the shooter, or opens a buy popup when none are held. Confirming the
 * popup charges coins, or grants the booster free after a rewarded video, then saves and shows a
 * success popup; with too few coins it opens the coin store instead. m_boosterForSale,
 * m_currentBuyBoosterPopup and isRewardingFreeBooster carry state from the popup's opening to its
 * callbacks.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class LannodexGameplayHud : BaseGameplayHUD
	{
		#region INSPECTOR
		[SerializeField]
		[System.Obsolete("Use GameplayItemObjectiveHud")]
		private Text m_rescueCountText;

		[System.Obsolete("Use GameplayItemObjectiveHud")]
		[SerializeField]
		private RectTransform m_rescueCountParent;

		[SerializeField]
		private SuperMeterHud m_superMeter;

		[SerializeField]
		private InGameBoosterHud m_inGameBoosterHud;

		[SerializeField]
		private BossHud m_bossHud;

		[SerializeField]
		private BoosterDatabase m_boosterDatabase;

		[SerializeField]
		private IconDatabase m_iconDatabase;

		[SerializeField]
		private GameplayItemObjectiveHud m_itemObjectiveHud;

		[SerializeField]
		private GameplayBubbleObjectiveHud m_bubbleObjectiveHud;

		[SerializeField]
		private AudioClip m_superActivatedSFX;

		[SerializeField]
		private AudioClip m_superChargingSFX;
		#endregion

		private RewardedVideoAttachment m_rewardedVideoAttachment;
		private bool didMakePurchaseInCoinStore;
		public InGameBoosterHud BoosterHud { get { return m_inGameBoosterHud; } }
		public GameplayItemObjectiveHud itemObjectiveHud { get { return m_itemObjectiveHud; } }
		public GameplayBubbleObjectiveHud bubbleObjectiveHud { get { return m_bubbleObjectiveHud; } }

		/// <summary>
		/// Null when the stored shooter is not a LannodexBubbleShooter; the booster and super
		/// handlers dereference it directly.
		/// </summary>
		private LannodexBubbleShooter mivilinBubbleShooter { get { return bubbleShooter as LannodexBubbleShooter; } }
		private LannodexSaveService m_saveService;
		/// <summary>
		/// Found by a scene-wide search on first access and cached; the search runs again only if
		/// the cached object compares equal to null.
		/// </summary>
		private LannodexSaveService saveService
		{
			get
			{
				if(m_saveService == null)
				{
					m_saveService = FindObjectOfType<LannodexSaveService>();					
				}
				return m_saveService;
			}
		}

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

		private PopupService m_popupService;
		/// <summary>
		/// Read from the same GameObject as the save service, so it relies on saveService finding
		/// one.
		/// </summary>
		private PopupService popupService
		{
			get
			{
				if(m_popupService == null)
				{
					m_popupService = saveService.GetComponent<PopupService>();
				}
				return m_popupService;
			}
		}

		#region OVERRIDES		

		/// <summary>
		/// Base bindings come first, then the game-specific ones; UnBind follows the same order.
		/// </summary>
		protected override void Bind()
		{
			base.Bind();
			BindToLannodexBubbleShooter();
			BindToSuperMeterHudButton();
			BindToBoosterHud();
		}

		protected override void UnBind()
		{
			base.UnBind();
			UnbindFromLannodexBubbleShooter();
			UnbindFromSuperMeterHudButton();
			UnbindFromBoosterHud();
		}

		/// <summary>
		/// Setup must run before Bind: Setup hands the shooter to the child HUDs, and Bind then
		/// subscribes handlers that forward events to them. Seeding interactable from inputEnabled
		/// makes the HUD match the shooter before any input change event arrives.
		/// </summary>
		public override void Init(QuameVio.BubbleShooter.BubbleShooter bubbleShooter)
		{
			this.bubbleShooter = bubbleShooter;
			this.interactable = bubbleShooter.inputEnabled;
			Setup();
			Bind();
		}
		#endregion

		#region BOOSTERS
		private void BindToBoosterHud()
		{
			m_inGameBoosterHud.RainbowBubbleRequested += HandleRainbowBubbleRequested;
			m_inGameBoosterHud.SuperFillRequested += HandleSuperFillRequested;
			m_inGameBoosterHud.AimLineRequested += HandleAimlineRequested;
		}

		private void UnbindFromBoosterHud()
		{
			m_inGameBoosterHud.RainbowBubbleRequested -= HandleRainbowBubbleRequested;
			m_inGameBoosterHud.SuperFillRequested -= HandleSuperFillRequested;
			m_inGameBoosterHud.AimLineRequested -= HandleAimlineRequested;
		}
		#endregion
		private BoosterType m_boosterForSale;
		private BuyBoosterPopup m_currentBuyBoosterPopup;
		private void HandleRainbowBubbleRequested()
		{
			// Nothing happens while a rainbow booster or a super is already running.
			if(mivilinBubbleShooter.IsRainbowBoosterActive || mivilinBubbleShooter.IsSuperActive)
			{
				return;
			}
			
			// Called before the inventory check, so it fires whether the booster is used or the
			// store opens.
			mivilinBubbleShooter.ActionEvent();
			if(saveService.playerData.boosterInventory.GetQuantity(BoosterType.RainbowBubble) >= 1)
			{
				saveService.playerData.boosterInventory.Remove(BoosterType.RainbowBubble);
				mivilinBubbleShooter.IncrementUsedBooster(BoosterType.RainbowBubble);
				mivilinBubbleShooter.ActivateRainbowBubble();
				// If the last booster granted by a rewarded video was this type, that reward is
				// marked as used.
				if(saveService.playerData.rvLastBoosterType == BoosterType.RainbowBubble)
				{
					saveService.playerData.rvLastBoosterUsed = true;
				}
				// The count after the removal picks the message. With one rainbow booster and
				// nothing else held, the removal leaves 0, so the last-booster trigger fires and
				// also sends the coin balance.
				if(saveService.playerData.GetTotalBoosters() > 0)
				{
					Sony.SonyGames.FireInAppMessageTrigger("iam.game.boosterUsed",new System.Collections.Generic.Dictionary<string, string>{{"amount", saveService.playerData.totalBoostersUsed.ToString()}});
				}
				else
				{
					Sony.SonyGames.FireInAppMessageTrigger("iam.game.boosterUsedLast",new System.Collections.Generic.Dictionary<string, string>{{"amount", saveService.playerData.totalBoostersUsed.ToString()},{"coins",saveService.playerData.coins.ToString()}});
				}
			}
			else
			{
				OpenBoosterStorePopup(BoosterType.RainbowBubble);
			}
		}

		private void HandleSuperFillRequested()
		{
			// A meter already at 1 or more ignores the press, so no booster is spent on a full
			// meter.
			if(mivilinBubbleShooter.super.fillValue >= 1f)
			{
				return;
			}
			mivilinBubbleShooter.ActionEvent();
			if(saveService.playerData.boosterInventory.GetQuantity(BoosterType.SuperFill) >= 1)
			{
				// Unlike the other two handlers, this one fills the meter before it removes the
				// booster from inventory.
				mivilinBubbleShooter.super.Fill();
				mivilinBubbleShooter.IncrementUsedBooster(BoosterType.SuperFill);
				saveService.playerData.boosterInventory.Remove(BoosterType.SuperFill);
				if(saveService.playerData.rvLastBoosterType == BoosterType.SuperFill)
				{
					saveService.playerData.rvLastBoosterUsed = true;
				}
				if(saveService.playerData.GetTotalBoosters() > 0)
				{
					Sony.SonyGames.FireInAppMessageTrigger("iam.game.boosterUsed",new System.Collections.Generic.Dictionary<string, string>{{"amount", saveService.playerData.totalBoostersUsed.ToString()}});
				}
				else
				{
					Sony.SonyGames.FireInAppMessageTrigger("iam.game.boosterUsedLast",new System.Collections.Generic.Dictionary<string, string>{{"amount", saveService.playerData.totalBoostersUsed.ToString()},{"coins",saveService.playerData.coins.ToString()}});
				}
			}
			else
			{
				OpenBoosterStorePopup(BoosterType.SuperFill);
			}
		}

		private void HandleAimlineRequested()
		{
			if(mivilinBubbleShooter.IsAimLineBoosterActive)
			{
				return; //shouldn't be able to get here without changing the disabled state of the button. Don't want clicks without effect. 
			}
			mivilinBubbleShooter.ActionEvent();
			// The second guard catches an aim line already set to infinite by another path; it
			// logs an error and returns without spending anything.
			if(mivilinBubbleShooter.bubbleLauncher.aimLineMode == BubbleLauncher.AimLineMode.infinite)
			{
				Debug.LogError("Need to prevent player from clicking on aimline button when aimline is already extended!");
				return; //shouldn't be able to get here without changing the disabled state of the button. Don't want clicks without effect. 
			}
			if(saveService.playerData.boosterInventory.GetQuantity(BoosterType.Aimline) >= 1)
			{
				mivilinBubbleShooter.bubbleLauncher.aimLineMode = BubbleLauncher.AimLineMode.infinite;
				saveService.playerData.boosterInventory.Remove(BoosterType.Aimline);
				mivilinBubbleShooter.IncrementUsedBooster(BoosterType.Aimline);
				if(saveService.playerData.rvLastBoosterType == BoosterType.Aimline)
				{
					saveService.playerData.rvLastBoosterUsed = true;
				}
				if(saveService.playerData.GetTotalBoosters() > 0)
				{
					Sony.SonyGames.FireInAppMessageTrigger("iam.game.boosterUsed",new System.Collections.Generic.Dictionary<string, string>{{"amount", saveService.playerData.totalBoostersUsed.ToString()}});
				}
				else
				{
					Sony.SonyGames.FireInAppMessageTrigger("iam.game.boosterUsedLast",new System.Collections.Generic.Dictionary<string, string>{{"amount", saveService.playerData.totalBoostersUsed.ToString()},{"coins",saveService.playerData.coins.ToString()}});
				}
			}
			else
			{
				OpenBoosterStorePopup(BoosterType.Aimline);
			}
		}

		private void OpenBoosterStorePopup(BoosterType boost)
		{
			m_boosterForSale = boost;//set before open because open might use this. A little weird, but its probably fine for how we're currently doing this.
			// The confirm and cancel handlers subscribed here are removed again in
			// CloseBoosterStorePopup.
			m_currentBuyBoosterPopup = popupService.GetPopup<BuyBoosterPopup>("BuyBoosterPopup");
			m_currentBuyBoosterPopup.CancelEvent += HandleCancelBuyBooster;
			m_currentBuyBoosterPopup.ConfirmEvent += HandleConfirmBuyBooster;
			popupService.OpenPopup(m_currentBuyBoosterPopup);
			m_currentBuyBoosterPopup.DisplayBooster(boost, saveService.GetComponent<MivilinInventory>());
			// The video offer is attached only when a video is ready for the in-game booster
			// placement. Watching it reaches HandleRewardedVideoWatched, which takes the
			// free-grant path.
			if(Sony.Advertising.IsVideoReadyAndAvailable(Sony.AdLocation.INGAMEBOOSTER))
			{
				rewardedVideoAttachment.onVideoWatched += HandleRewardedVideoWatched;
				rewardedVideoAttachment.placement = Sony.AdLocation.INGAMEBOOSTER;
				rewardedVideoAttachment.Attach(m_currentBuyBoosterPopup.attachPoint, boost.ToString().ToUpper());
			}
		}

		private void HandleCancelBuyBooster()
		{
			CloseBoosterStorePopup();
		}

		private void HandleConfirmBuyBooster()
		{			
			// For example, with a price of 100 and 250 coins, the paid branch records the
			// purchase, sets the per-type stat and removes 100 coins. With 50 coins it opens the
			// coin store and adds nothing.
			int price = m_boosterDatabase.GetCoinCost(m_boosterForSale);
			int playerCoinCount = saveService.playerData.coins;
			if(playerCoinCount >= price || isRewardingFreeBooster)
			{
				if(!isRewardingFreeBooster)
				{
					Sony.Analytics.DDNA_VirtualPurchase_Event(m_boosterForSale.ToString(), price, -1);
					// Only these five types set a stat and deduct coins. Any other type is still
					// recorded by the analytics call above and added to inventory below.
					switch(m_boosterForSale)
					{
						case(BoosterType.Aimline):
							UserLevelStats.boostersPurchased_aimline = true;
							saveService.GetComponent<MivilinInventory>().RemoveCoins(price, CoinEffector.BUYAIMLINE);
							break;
						case(BoosterType.MoreBubbles):
							UserLevelStats.boostersPurchased_extraBubbles = true;
							saveService.GetComponent<MivilinInventory>().RemoveCoins(price, CoinEffector.BUYEXTRABUBBLES);
							break;
						case(BoosterType.QueueExtend):
							UserLevelStats.boostersPurchased_extraSwap = true;
							saveService.GetComponent<MivilinInventory>().RemoveCoins(price, CoinEffector.BUYEXTRASWAP);
							break;
						case(BoosterType.RainbowBubble):
							UserLevelStats.boostersPurchased_rainbowBubble++;
							saveService.GetComponent<MivilinInventory>().RemoveCoins(price, CoinEffector.BUYRAINBOWBUBBLE);
							break;
						case(BoosterType.SuperFill):
							UserLevelStats.boostersPurchased_superfill++;
							saveService.GetComponent<MivilinInventory>().RemoveCoins(price, CoinEffector.BUYSUPERFILL);
							break;
					}
				}
				else
				{
					// A free grant skips the coin charge and records this type as the last video
					// reward, not yet used.
					saveService.playerData.rvLastBoosterType = m_boosterForSale;
					saveService.playerData.rvLastBoosterUsed = false;
				}
				
				// The inventory is updated and saved before the buy popup closes and the success
				// popup opens.
				saveService.playerData.boosterInventory.Add(m_boosterForSale);
				saveService.Save();
				CloseBoosterStorePopup();
				OpenAndSendToFrontPurchaseSuccessfulPopup(m_boosterForSale);
			}
			else
			{
				// On this path the buy popup is not closed, and m_boosterForSale keeps its value.
				Sony.SonyGames.FireInAppMessageTrigger("iam.shop.noCoinsPopup");
				OpenAndSendToFrontCoinShopPopup();
			}
			// Cleared on every path, so the next normal confirm checks and charges coins again.
			isRewardingFreeBooster = false;
		}

		/// <summary>
		/// Set only by HandleRewardedVideoWatched, and only for the one confirm call it makes.
		/// </summary>
		private bool isRewardingFreeBooster;
		private void HandleRewardedVideoWatched()
		{
			isRewardingFreeBooster = true;
			HandleConfirmBuyBooster();
		}

		private void OpenAndSendToFrontCoinShopPopup()
		{
			CoinStorePopup popup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
			popup.CloseEvent += HandleCoinCloseEvent;
			popup.PurchaseSuccessful += HandleCoinPurchaseSuccessfulEvent;
			popup.inventory = saveService.GetComponent<MivilinInventory>();
			popupService.OpenAndGoToFrontOfQueue(popup);
			// Cleared after opening; a successful purchase sets it, and CloseCoinShopPopup reads
			// it.
			didMakePurchaseInCoinStore = false;
		}

		private void HandleCoinPurchaseSuccessfulEvent(string thingPurchased)
		{
			didMakePurchaseInCoinStore = true;
			CloseCoinShopPopup();
		}

		private void HandleCoinCloseEvent()
		{
			CloseCoinShopPopup();	
		}

		/// <summary>
		/// Both close paths come through here. Handlers are removed from the popup fetched by the
		/// same name. A close without a purchase fires the closed-without-purchase trigger.
		/// </summary>
		private void CloseCoinShopPopup()
		{
			CoinStorePopup popup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
			popup.CloseEvent -= HandleCoinCloseEvent;
			popup.PurchaseSuccessful -= HandleCoinPurchaseSuccessfulEvent;
			popupService.ClosePopup(popup);
			if(!didMakePurchaseInCoinStore)
			{
				Sony.SonyGames.FireInAppMessageTrigger("iam.shop.closedWithoutPurchase");
			}
		}

		/// <summary>
		/// The success popup shows the sold booster's icon and its current quantity, and goes ahead
		/// of queued popups.
		/// </summary>
		private void OpenAndSendToFrontPurchaseSuccessfulPopup(BoosterType soldBooster)
		{
			PurchaseSuccessPopup popup = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
			popup.productIcon = m_iconDatabase.GetIcon(soldBooster);
			popup.quantity = MivilinInventory.GetQuantity(soldBooster);
			popup.CloseEvent += HandlePurchaseSuccessfulPopupCloseEvent;
			popupService.OpenAndGoToFrontOfQueue(popup);
		}

		private void HandlePurchaseSuccessfulPopupCloseEvent()
		{
			PurchaseSuccessPopup popup = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
			popup.CloseEvent -= HandlePurchaseSuccessfulPopupCloseEvent;
			popupService.ClosePopup(popup);
		}

		private void CloseBoosterStorePopup()
		{
			// Reached with no buy popup ever opened, this logs and returns without touching the
			// video attachment.
			if(m_currentBuyBoosterPopup == null)
			{
				LogIt.Error("BoosterHelper", "Cannot close a null booster popup.");
				return;
			}
			m_currentBuyBoosterPopup.CancelEvent -= HandleCancelBuyBooster;
			m_currentBuyBoosterPopup.ConfirmEvent -= HandleConfirmBuyBooster;
			// The video handler is removed and the offer detached even when no video was attached
			// on opening.
			rewardedVideoAttachment.onVideoWatched -= HandleRewardedVideoWatched;
			rewardedVideoAttachment.Detach();
			popupService.ClosePopup(m_currentBuyBoosterPopup);
		}

		/// <summary>
		/// Counts a fill only on a crossing from below 1 to above 1. With the meter at 0.9 and a
		/// new value of 1.2, superFillAmount goes up; a new value of exactly 1 does not. The meter
		/// clamps the stored value to 0..1, and the charging sound is requested only while that
		/// value is strictly between 0 and 1.
		/// </summary>
		private void HandleSuperValueUpdated(float superFillValue)
		{
			if(m_superMeter.superValue < 1 && superFillValue > 1)
			{
				UserLevelStats.superFillAmount ++;
			}

			m_superMeter.superValue = superFillValue;

			if (m_superMeter.superValue > 0 && m_superMeter.superValue < 1 && m_superChargingSFX != null)
			{	
				AudioManager.instance.PlaySFXOnceWithinOneSecond(m_superChargingSFX);
			}
		}

		/// <summary>
		/// Requires the shooter to implement ISuperBubbleShooter, since the cast result is
		/// dereferenced. The super meter is shown or hidden and coloured from the shooter's super
		/// settings, and base.Setup runs last.
		/// </summary>
		protected override void Setup()
		{
			m_itemObjectiveHud.Setup(bubbleShooter);
			m_bubbleObjectiveHud.Setup(bubbleShooter);
			ISuperBubbleShooter ssbs = bubbleShooter as ISuperBubbleShooter;
			Debug.Log("LannodexGameplayHud thinks that supers are enabled: "+ssbs.super.supersAreEnabled);
			m_superMeter.gameObject.SetActive(ssbs.super.supersAreEnabled);
			m_superMeter.color = ssbs.super.superColor;
			m_bossHud.SetUp(bubbleShooter);
			m_inGameBoosterHud.Setup(saveService);
			base.Setup();
		}		
		
		private void HandleRescueCountUpdated(ItemProgress itemProgress)
		{
			m_itemObjectiveHud.UpdateProgress(itemProgress);
		}

		private void HandleSuperButtonClicked()
		{
			// The existing comment covers the guard; when it passes, the activation sound plays
			// before the super fires.
			if(mivilinBubbleShooter.IsRainbowBoosterActive || mivilinBubbleShooter.IsSuperActive) //prevent the player from using supers while using rainbow boosters or supers
			{
				return;
			}
			if(m_superActivatedSFX != null)
			{
				AudioManager.instance.PlaySoundEffect(m_superActivatedSFX);
			}
			((LannodexBubbleShooter)bubbleShooter).ActivateSuper();//fire the actual Super.
		}

		private void BindToSuperMeterHudButton()
		{
			// Without a meter the click binding is skipped with a warning; the unbind side checks
			// for null in the same way.
			if(m_superMeter == null)
			{
				Debug.LogWarning("LannodexGameplayHud expected to have a SuperMeterHud assigned to m_superMeter in the inspector!");
				return;
			}
			m_superMeter.Clicked += HandleSuperButtonClicked;
		}

		private void UnbindFromSuperMeterHudButton()
		{
			if(m_superMeter != null)
			{
				m_superMeter.Clicked -= HandleSuperButtonClicked;
			}
		}

		private void BindToLannodexBubbleShooter()
		{
			// Collection count updates are optional and a wrong type only logs an error. The super
			// subscription below uses a hard cast and needs ISuperBubbleShooter.
			ICollectionBubbleShooter lannodexBubbleShooter = bubbleShooter as ICollectionBubbleShooter;
			if(lannodexBubbleShooter == null)
			{
				string bubbleShooterTypeName = (bubbleShooter != null) ? bubbleShooter.GetType().ToString() : "null";
				Debug.LogError("LannodexGameplayHud expected to receive am ICollectionBubbleShooter but instead we got a bubble shooter of type "+bubbleShooterTypeName);
			}
			else
			{
				lannodexBubbleShooter.CollectionCountUpdated += HandleRescueCountUpdated;
			}
			
			((ISuperBubbleShooter)bubbleShooter).super.SuperValueUpdated += HandleSuperValueUpdated;
			bubbleShooter.InputEnabledChangeEvent += HandleInputChangedEvent;
			bubbleShooter.WinEventStart += HandleWinEventStart;
			bubbleShooter.board.BubbleAddedEvent += HandleBubbleAddedEvent;
			bubbleShooter.board.BubbleRemovedEvent += HandleBubbleRemovedEvent;
		}

		/// <summary>
		/// Switches the HUD off and forwards Finish to the boss, booster and super meter HUDs.
		/// </summary>
		public void Finish()
		{
			isOn = false;
			m_bossHud.Finish();
			m_inGameBoosterHud.Finish();
			m_superMeter.Finish();
		}

		/// <summary>
		/// Switches the HUD on and restarts the children; the super meter's Begin also resets its
		/// value to 0.
		/// </summary>
		public void Begin()
		{
			isOn = true;
			m_bossHud.Begin();
			m_inGameBoosterHud.Begin();
			m_superMeter.Begin();
		}

		private void HandleInputChangedEvent(bool inputIsOn)
		{
			// Mirrors the shooter's input state, while the win start handler disables the HUD
			// outright.
			interactable = inputIsOn;		
		}

		private void HandleWinEventStart()
		{
			interactable = false;		
		}

		/// <summary>
		/// Board additions and removals are forwarded to the bubble objective HUD, which Setup
		/// prepared.
		/// </summary>
		private void HandleBubbleAddedEvent(IBubble bubble)
		{
			m_bubbleObjectiveHud.AddBubble(bubble);
		}

		private void HandleBubbleRemovedEvent(IBubble bubble)
		{
			m_bubbleObjectiveHud.RemoveBubble(bubble);
		}

		private void UnbindFromLannodexBubbleShooter()
		{
			// Shooter events are removed only when the shooter is a LannodexBubbleShooter, while
			// board events are removed whenever a board exists.
			LannodexBubbleShooter lannodexBubbleShooter = bubbleShooter as LannodexBubbleShooter;
			if(lannodexBubbleShooter != null)
			{
				lannodexBubbleShooter.CollectionCountUpdated -= HandleRescueCountUpdated;
				lannodexBubbleShooter.super.SuperValueUpdated -= HandleSuperValueUpdated;
				lannodexBubbleShooter.WinEventStart -= HandleWinEventStart;
				bubbleShooter.InputEnabledChangeEvent -= HandleInputChangedEvent;
			}

			if(bubbleShooter != null && bubbleShooter.board != null)
			{
				bubbleShooter.board.BubbleAddedEvent -= HandleBubbleAddedEvent;
				bubbleShooter.board.BubbleRemovedEvent -= HandleBubbleRemovedEvent;
			}
		}
	}
}
