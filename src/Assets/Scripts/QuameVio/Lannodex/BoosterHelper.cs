/*
 * Runs the pre-level booster choices shown on the level-info popup. BindTo subscribes to the
 * popup's four toggle events, empties the level configuration's "startBoosters" set and pushes
 * toggle states and inventory counts to the popup. A toggle for a booster that is off and out of
 * stock opens the buy-booster popup; any other toggle flips the booster's name in that set.
 * Confirming a purchase, or watching a rewarded video, adds one booster to inventory, saves and
 * shows a success popup; too few coins opens the coin store instead. The start-with state lives in
 * the level configuration, not in fields; Finish clears it and UnbindFrom removes the handlers.
 */
using QuameVio.BubbleShooter;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class BoosterHelper
    {
        PopupService popupService;
        LannodexSaveService saveService;
        BoosterDatabase m_boosterDatabase;
        IconDatabase m_iconDatabase;

        /// <summary>
        /// Reset to false each time the coin store opens and set true only by its
        /// PurchaseSuccessful event; CloseCoinShopPopup reads it to decide whether to fire the
        /// "closed without purchase" trigger.
        /// </summary>
        bool didMakePurchaseInCoinStore = false;
        RewardedVideoAttachment m_rewardedVideoAttachment;
        /// <summary>
        /// Finds the first RewardedVideoAttachment in the scene on first use and caches it; while
        /// none exists it returns null and searches again on every access.
        /// </summary>
        RewardedVideoAttachment rewardedVideoAttachment
        {
            get
            {
                if (m_rewardedVideoAttachment == null)
                {
                    m_rewardedVideoAttachment = Object.FindObjectOfType<RewardedVideoAttachment>();
                }
                return m_rewardedVideoAttachment;
            }
        }

        /// <summary>
        /// Set each time the buy-booster popup opens; HandleConfirmBuyBooster reads it for the
        /// price, the analytics event, the stats and the booster granted, on both the coin path and
        /// the rewarded-video path.
        /// </summary>
        BoosterType m_boosterForSale;
        BuyBoosterPopup m_currentBuyBoosterPopup;
        /// <summary>
        /// True only between HandleRewardedVideoWatched and the end of the HandleConfirmBuyBooster
        /// call it makes; while true, the confirm skips the coin check and takes no coins.
        /// </summary>
        bool isRewardingFreeBooster = false;

        /// <summary>
        /// Popup name each toggle handler uses to look up the level-info popup again rather than
        /// keeping a reference.
        /// </summary>
        string m_levelInfoPopupName = "LevelInfoPopup";

        /// <summary>
        /// Must run before any toggle event can arrive, because the handlers use the services and
        /// databases stored here.
        /// </summary>
        internal void BindTo(MivilinLevelInfoPopup mivilinLevelInfoPopup, PopupService popupService, LannodexSaveService saveService, BoosterDatabase boosterDatabase, IconDatabase iconDatabase)
        {
            m_iconDatabase = iconDatabase;
            this.popupService = popupService;
            this.saveService = saveService;
            this.m_boosterDatabase = boosterDatabase;

            // bind events
            mivilinLevelInfoPopup.boosters.AimlineToggleRequested += ToggleAimlineBooster; ;
            mivilinLevelInfoPopup.boosters.QueueExtendToggleRequested += ToggleQueueExtendBooster;
            mivilinLevelInfoPopup.boosters.SuperFillToggleRequested += ToggleSuperFillBooster;
            mivilinLevelInfoPopup.boosters.MoreBubblesRequested += ToggleMoreBubblesBooster;

            // The set is emptied before the popup is filled, so the four IsOn values assigned next
            // always start false.
            ClearPrelevelBoosters();
            mivilinLevelInfoPopup.boosters.aimlineIsOn = startWithAimline;
            mivilinLevelInfoPopup.boosters.queueExtenderIsOn = startWithQueueExtend;
            mivilinLevelInfoPopup.boosters.superFillIsOn = startWithSuperFill;
            mivilinLevelInfoPopup.boosters.moreBubblesIsOn = startWithMoreBubbles;

            Debug.LogWarning("No inventory for boosters yet! Making only implemented ones available.");
            // Counts come from the saved booster inventory; UpdateInventoryCount runs only after
            // all four counts and playerData are assigned.
            mivilinLevelInfoPopup.boosters.aimlineInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.Aimline);
            mivilinLevelInfoPopup.boosters.queueExtendInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.QueueExtend);
            mivilinLevelInfoPopup.boosters.moreBubblesInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles);
            mivilinLevelInfoPopup.boosters.superFillInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.SuperFill);
            mivilinLevelInfoPopup.boosters.playerData = saveService.playerData;
            mivilinLevelInfoPopup.boosters.UpdateInventoryCount();
        }

        /// <summary>
        /// Shared pattern of all four toggle handlers. Example: booster off with 0 in stock calls
        /// RememberToggles on the popup, leaves the toggle off and opens the store; off with 2 in
        /// stock turns it on; on turns it off whatever the stock. Turning a booster on does not
        /// take it out of inventory here.
        /// </summary>
        private void ToggleMoreBubblesBooster()
        {
            if (startWithMoreBubbles == false && moreBubblesQuantity < 1)
            {
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.RememberToggles();

                OpenAndSendToFrontBoosterStorePopup(BoosterType.MoreBubbles);
            }
            else
            {
                startWithMoreBubbles = !startWithMoreBubbles;
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.moreBubblesIsOn = startWithMoreBubbles;
                mivilinLevelInfoPopup.boosters.moreBubblesInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles);
            }
        }

        /// <summary>
        /// Same pattern as ToggleMoreBubblesBooster, for SuperFill and its inventory count.
        /// </summary>
        private void ToggleSuperFillBooster()
        {
            if (startWithSuperFill == false && superFillQuantity < 1)
            {
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.RememberToggles();

                OpenAndSendToFrontBoosterStorePopup(BoosterType.SuperFill);
            }
            else
            {
                startWithSuperFill = !startWithSuperFill;
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.superFillIsOn = startWithSuperFill;
                mivilinLevelInfoPopup.boosters.superFillInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.SuperFill);
            }
        }

        /// <summary>
        /// The cancel and confirm handlers added here are removed only in CloseBoosterStorePopup.
        /// The rewarded-video offer is attached only when a video is ready for the PRELEVELBOOSTER
        /// placement, labelled with the upper-cased booster name, for example "AIMLINE".
        /// </summary>
        private void OpenAndSendToFrontBoosterStorePopup(BoosterType boost)
        {
            m_boosterForSale = boost;

            // open buy booster popup
            m_currentBuyBoosterPopup = popupService.GetPopup<BuyBoosterPopup>("BuyBoosterPopup");
            m_currentBuyBoosterPopup.CancelEvent += HandleCancelBuyBooster;
            m_currentBuyBoosterPopup.ConfirmEvent += HandleConfirmBuyBooster;
            // The inventory passed in is the MivilinInventory component on the save service's
            // GameObject.
            m_currentBuyBoosterPopup.DisplayBooster(boost, 
                saveService.GetComponent<MivilinInventory>());
            popupService.OpenAndGoToFrontOfQueue(m_currentBuyBoosterPopup);

            // check if rewarded video is ready and show it
            if (Sony.Advertising.IsVideoReadyAndAvailable(Sony.AdLocation.PRELEVELBOOSTER))
            {
                rewardedVideoAttachment.onVideoWatched += HandleRewardedVideoWatched;
                rewardedVideoAttachment.placement = Sony.AdLocation.PRELEVELBOOSTER;
                rewardedVideoAttachment.Attach(m_currentBuyBoosterPopup.attachPoint, boost.ToString().ToUpper());
            }
        }

        /// <summary>
        /// Example: cost 100 and 80 coins opens the coin store and grants nothing; cost 100 and 150
        /// coins sends analytics, marks the stat, removes 100 coins, adds one booster, saves,
        /// closes the store and shows the success popup. On the rewarded path the coin check is
        /// bypassed and no coins are taken.
        /// </summary>
        private void HandleConfirmBuyBooster()
        {
            // check not enough coins
            int cost = m_boosterDatabase.GetCoinCost(m_boosterForSale);
            int numCoins = saveService.playerData.coins;
            if (numCoins >= cost || isRewardingFreeBooster)
            {
                // subtract coins
                if (!isRewardingFreeBooster)
                {
                    // Logged before the coins are removed, with the booster's enum name and its
                    // coin cost.
                    Sony.Analytics.DDNA_VirtualPurchase_Event(m_boosterForSale.ToString(), cost);

                    // The booster type selects which UserLevelStats field is set or counted and
                    // which CoinEffector tag goes with the coin removal.
                    switch (m_boosterForSale)
                    {
                        case BoosterType.Aimline:
                            UserLevelStats.boostersPurchased_aimline = true;
                            saveService.GetComponent<MivilinInventory>().RemoveCoins(cost, CoinEffector.BUYAIMLINE);
                            break;
                        case BoosterType.MoreBubbles:
                            UserLevelStats.boostersPurchased_extraBubbles = true;
                            saveService.GetComponent<MivilinInventory>().RemoveCoins(cost, CoinEffector.BUYEXTRABUBBLES);
                            break;
                        case BoosterType.QueueExtend:
                            UserLevelStats.boostersPurchased_extraSwap = true;
                            saveService.GetComponent<MivilinInventory>().RemoveCoins(cost, CoinEffector.BUYEXTRASWAP);
                            break;
                        case BoosterType.RainbowBubble:
                            UserLevelStats.boostersPurchased_rainbowBubble++;
                            saveService.GetComponent<MivilinInventory>().RemoveCoins(cost, CoinEffector.BUYRAINBOWBUBBLE);
                            break;
                        case BoosterType.SuperFill:
                            UserLevelStats.boostersPurchased_superfill++;
                            saveService.GetComponent<MivilinInventory>().RemoveCoins(cost, CoinEffector.BUYSUPERFILL);
                            break;
                    }
                }
                else
                {
                    // Records the rewarded booster type with its used flag false in player data,
                    // which the Save call below persists.
                    saveService.playerData.rvLastBoosterType = m_boosterForSale;
                    saveService.playerData.rvLastBoosterUsed = false;
                }

                // add booster to inventory
                saveService.playerData.boosterInventory.Add(m_boosterForSale, 1);

                // persist data
                saveService.Save();

                // close buy booster popup
                CloseBoosterStorePopup();

                // show purchase complete popup
                OpenAndSendToFrontPurchaseSuccessfulPopup(m_boosterForSale);
            }
            else
            {
                // open coin store and bind to it on close
                OpenAndSendToFrontCoinShopPopup();
            }

            // the is rewarding free booster flag has been consumed
            isRewardingFreeBooster = false;
        }

        /// <summary>
        /// Sets the flag so the confirm below grants the booster for free; the confirm clears the
        /// flag again at its end.
        /// </summary>
        private void HandleRewardedVideoWatched()
        {
            isRewardingFreeBooster = true;
            HandleConfirmBuyBooster();
        }

        /// <summary>
        /// Quantity shown comes from MivilinInventory.GetQuantity, read after the booster was
        /// added. The close handler is added here and removed in
        /// HandlePurchaseSuccessfulPopupCloseEvent.
        /// </summary>
        private void OpenAndSendToFrontPurchaseSuccessfulPopup(BoosterType soldBooster)
        {
            PurchaseSuccessPopup thingsThatWereBought = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
            thingsThatWereBought.productIcon = m_iconDatabase.GetIcon(soldBooster);
            thingsThatWereBought.quantity = MivilinInventory.GetQuantity(soldBooster);
            thingsThatWereBought.CloseEvent += HandlePurchaseSuccessfulPopupCloseEvent;
            popupService.OpenAndGoToFrontOfQueue(thingsThatWereBought);
        }

        /// <summary>
        /// Looks the popup up again by name so the handler added on open can be removed before the
        /// popup closes.
        /// </summary>
        private void HandlePurchaseSuccessfulPopupCloseEvent()
        {
            PurchaseSuccessPopup thingsThatWereBought = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
            thingsThatWereBought.CloseEvent -= HandlePurchaseSuccessfulPopupCloseEvent;
            popupService.ClosePopup(thingsThatWereBought);
        }

        /// <summary>
        /// The flag is reset on each open so a purchase made during an earlier visit does not hide
        /// the trigger for this one.
        /// </summary>
        private void OpenAndSendToFrontCoinShopPopup()
        {
            didMakePurchaseInCoinStore = false;
            CoinStorePopup coinStorePopup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
            coinStorePopup.CloseEvent += HandleCoinCloseEvent;
            coinStorePopup.PurchaseSuccessful += HandleCoinPurchaseSuccessfulEvent;
            coinStorePopup.inventory = saveService.GetComponent<MivilinInventory>();
            popupService.OpenAndGoToFrontOfQueue(coinStorePopup);
        }

        /// <summary>
        /// The flag is set before closing so CloseCoinShopPopup does not fire the no-purchase
        /// trigger.
        /// </summary>
        private void HandleCoinPurchaseSuccessfulEvent(string thingPurchased)
        {
            didMakePurchaseInCoinStore = true;
            CloseCoinShopPopup();
        }

        /// <summary>
        /// Both ways out of the coin store, a purchase or a plain close, end here, and both
        /// handlers are removed each time.
        /// </summary>
        private void CloseCoinShopPopup()
        {
            CoinStorePopup coinStorePopup = popupService.GetPopup<CoinStorePopup>("CoinStorePopup");
            coinStorePopup.CloseEvent -= HandleCoinCloseEvent;
            coinStorePopup.PurchaseSuccessful -= HandleCoinPurchaseSuccessfulEvent; ;
            popupService.ClosePopup(coinStorePopup);

            // Reached with the flag false only when the store closed through its CloseEvent before
            // any PurchaseSuccessful event.
            if(didMakePurchaseInCoinStore == false)
            {
                Sony.SonyGames.FireInAppMessageTrigger("iam.shop.closedWithoutPurchase");
            }
        }

        private void HandleCoinCloseEvent()
        {
            CloseCoinShopPopup();
        }

        /// <summary>
        /// Closing leaves m_boosterForSale set, but nothing is granted, since only a confirm adds
        /// boosters.
        /// </summary>
        private void HandleCancelBuyBooster()
        {
            CloseBoosterStorePopup();
        }

        /// <summary>
        /// Logs and returns if no buy-booster popup has been opened yet.
        /// </summary>
        private void CloseBoosterStorePopup()
        {
            if (m_currentBuyBoosterPopup == null)
            {
                LogIt.Error("BoosterHelper", "Cannot close a null booster popup.");
                return;
            }

            m_currentBuyBoosterPopup.CancelEvent -= HandleCancelBuyBooster;
            m_currentBuyBoosterPopup.ConfirmEvent -= HandleConfirmBuyBooster;
            // The video handler is removed and the attachment detached even when
            // OpenAndSendToFrontBoosterStorePopup attached no video.
            rewardedVideoAttachment.onVideoWatched -= HandleRewardedVideoWatched;
            rewardedVideoAttachment.Detach();
            popupService.ClosePopup(m_currentBuyBoosterPopup);
        }

        /// <summary>
        /// Same pattern as ToggleMoreBubblesBooster, for QueueExtend and the queueExtenderIsOn
        /// flag.
        /// </summary>
        private void ToggleQueueExtendBooster()
        {
            if (startWithQueueExtend == false && queueExtendQuantity < 1)
            {
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.RememberToggles();

                OpenAndSendToFrontBoosterStorePopup(BoosterType.QueueExtend);
            }
            else
            {
                startWithQueueExtend = !startWithQueueExtend;
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.queueExtenderIsOn = startWithQueueExtend;
                mivilinLevelInfoPopup.boosters.queueExtendInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.QueueExtend);
            }
        }

        /// <summary>
        /// Same pattern as ToggleMoreBubblesBooster, for Aimline.
        /// </summary>
        private void ToggleAimlineBooster()
        {
            if (startWithAimline == false && aimlineQuantity < 1)
            {
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.RememberToggles();

                OpenAndSendToFrontBoosterStorePopup(BoosterType.Aimline);
            }
            else
            {
                startWithAimline = !startWithAimline;
                var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
                mivilinLevelInfoPopup.boosters.aimlineIsOn = startWithAimline;
                mivilinLevelInfoPopup.boosters.aimlineInvCount = saveService.playerData.boosterInventory.GetQuantity(BoosterType.Aimline);
            }
        }

        /// <summary>
        /// Removes the four handlers BindTo added; the start-booster set is left as it is, and
        /// Finish is what clears it.
        /// </summary>
        internal void UnbindFrom(MivilinLevelInfoPopup mivilinLevelInfoPopup)
        {
            mivilinLevelInfoPopup.boosters.AimlineToggleRequested -= ToggleAimlineBooster; ;
            mivilinLevelInfoPopup.boosters.QueueExtendToggleRequested -= ToggleQueueExtendBooster;
            mivilinLevelInfoPopup.boosters.SuperFillToggleRequested -= ToggleSuperFillBooster;
            mivilinLevelInfoPopup.boosters.MoreBubblesRequested -= ToggleMoreBubblesBooster;
        }


        // start with booster things

        bool startWithSuperFill
        {
            get
            {
                // Each start-with property keeps no field: it reads or writes the booster's enum
                // name in the level configuration's "startBoosters" set.
                return LevelConfigHasStartingBooster(BoosterType.SuperFill.ToString());
            }

            set
            {
                LevelConfigSetStartingBoosterUse(BoosterType.SuperFill.ToString(), value);
            }
        }

        public bool startWithQueueExtend
        {
            get
            {
                return LevelConfigHasStartingBooster(BoosterType.QueueExtend.ToString());
            }

            set
            {
                LevelConfigSetStartingBoosterUse(BoosterType.QueueExtend.ToString(), value);
            }
        }

        /// <summary>
        /// Each assignment goes through LevelConfigSetStartingBoosterUse, so the set is fetched and
        /// written back four times, ending with none of the four names in it.
        /// </summary>
        internal void Finish()
        {
            startWithSuperFill = false;
            startWithAimline = false;
            startWithMoreBubbles = false;
            startWithQueueExtend = false;
        }

        public bool startWithAimline
        {
            get
            {
                return LevelConfigHasStartingBooster(BoosterType.Aimline.ToString());
            }

            set
            {
                LevelConfigSetStartingBoosterUse(BoosterType.Aimline.ToString(), value);
            }
        }

        public bool startWithMoreBubbles
        {
            get
            {
                return LevelConfigHasStartingBooster(BoosterType.MoreBubbles.ToString());
            }

            set
            {
                LevelConfigSetStartingBoosterUse(BoosterType.MoreBubbles.ToString(), value);
            }
        }

        public int moreBubblesQuantity
        {
            // Each quantity property reads the saved inventory on every access, so it reflects
            // purchases made since binding.
            get { return saveService.playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles); }
        }

        public int aimlineQuantity
        {
            get { return saveService.playerData.boosterInventory.GetQuantity(BoosterType.Aimline); }
        }

        public int superFillQuantity
        {
            get { return saveService.playerData.boosterInventory.GetQuantity(BoosterType.SuperFill); }
        }

        public int queueExtendQuantity
        {
            get { return saveService.playerData.boosterInventory.GetQuantity(BoosterType.QueueExtend); }
        }

        /// <summary>
        /// Returns false for a null or empty name or when no set is stored. Example: with
        /// {"Aimline", "SuperFill"} stored, "Aimline" gives true and "QueueExtend" gives false.
        /// </summary>
        bool LevelConfigHasStartingBooster(string boosterType)
        {
            if (string.IsNullOrEmpty(boosterType))
            {
                Debug.LogError("MivilinMap cannot check if level config has starting booster null or empty.");
                return false;
            }
            string startBoosterConfigName = "startBoosters";
            var startBoosterChoices = BaseGameInitializer.GetLevelConfiguration<HashSet<string>>(startBoosterConfigName);
            if (startBoosterChoices == null)
            {
                return false;
            }
            return startBoosterChoices.Contains(boosterType);
        }

        /// <summary>
        /// Adds or removes the name only when its presence differs from useOnLevelStart, then
        /// always writes the set back. Example: nothing stored and useOnLevelStart false stores an
        /// empty set.
        /// </summary>
        void LevelConfigSetStartingBoosterUse(string boosterType, bool useOnLevelStart = true)
        {
            if (string.IsNullOrEmpty(boosterType))
            {
                Debug.LogError("MivilinMap cannot change level config about a null or empty boosterType.");
                return;
            }
            string startBoosterConfigName = "startBoosters";
            var startBoosterChoices = BaseGameInitializer.GetLevelConfiguration<HashSet<string>>(startBoosterConfigName);
            if (startBoosterChoices == null)
            {
                startBoosterChoices = new HashSet<string>();
            }

            if (useOnLevelStart &&
                startBoosterChoices.Contains(boosterType) == false)
            {
                startBoosterChoices.Add(boosterType);
            }
            else if (useOnLevelStart == false &&
                     startBoosterChoices.Contains(boosterType))
            {
                startBoosterChoices.Remove(boosterType);
            }

            BaseGameInitializer.SetLevelConfiguration(startBoosterConfigName, startBoosterChoices);
        }

        /// <summary>
        /// Replaces any stored set with a new empty one rather than clearing the existing instance.
        /// </summary>
        void ClearPrelevelBoosters()
        {
            BaseGameInitializer.SetLevelConfiguration("startBoosters", new HashSet<string>());
        }
    }
}
