/*
 * Keeps the player's save locally and reconciles it with a remote copy reached through a
 * LannodexDynamoDB component on the same object. SyncPlayerData loads the remote record, keyed by
 * the FbService user id when logged in or by the local player id otherwise. On success,
 * MergeRemoteData folds the remote values into playerData field by field, saves locally and
 * uploads the merged result. On failure, the local data is uploaded unmerged. In both cases
 * onSyncFinished is passed to SaveToDynamo, so it reports the upload result. Save runs Validate
 * before delegating to the base service.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
	public class LannodexSaveService : BaseSaveService<LannodexPlayerData>
	{
		/// <summary>
		/// Set true after a successful merge; this class never clears it.
		/// </summary>
		public static bool cloudSyncSuccessful { get; set; }

		/// <summary>
		/// Raised after a successful merge, with true when the highest or last completed level
		/// differed between the local and remote copies.
		/// </summary>
		public event Action<bool> CloudSyncSuccessfulEvent;


		[SerializeField]
		private MivilinDatabase m_mivilinDatabase;
		
		[SerializeField]
		private MissionDatabase m_missionDatabase;

		[SerializeField]
		private bool showSyncLogs = false;

		[SerializeField]
		private bool overwriteServerOnSave = false;
		
		private LannodexDynamoDB dynamo;

		public const string NEW_COINS_GUID = "e474d574";

		/// <summary>
		/// Set by MergeRemoteData only for level-field differences. SyncPlayerData passes it to
		/// CloudSyncSuccessfulEvent and then resets it.
		/// </summary>
		private bool isDataChanged = false;
		
		public override LannodexPlayerData GetNewSave()
		{
			LannodexPlayerData newSave = new LannodexPlayerData();
			newSave.playerId = PlayerIdHelper.GetPlayerId();
			newSave.hearts = 5;			
			newSave.timeOfInstall = DateTimeOffset.Now;
			// -1 means no level has been completed, so any remote index of 0 or more wins the Max
			// in MergeRemoteData.
			newSave.highestLevelCompletedIndex = -1;
			newSave.missionNpcNotYetAwarded = "Smurfette";

			return newSave;
		}

		public override void Save (Action<bool> callback = null)
		{
			// Validate data before saving (this is for bugs caused by previous versions of the game)
			Validate(playerData);

			// Save data locally
			base.Save (callback);
		}

		
		// This method runs after any save to make sure previous games didn't leave any corrupt data
		private void Validate(LannodexPlayerData playerData)
		{
			if (playerData == null)
			{
				LogIt.Error("LannodexSaveService", "Why are we validating a null playerData?");
				return;
			}

			// Ensure npc positions are valid (some older version of the game had NaN matPositions when you get to 4 NPCs)
			if (playerData.placematPositions.npcs != null)
			{
				// NaN coordinates are replaced with (0, 0); finite positions are left as they are.
				for (int i = 0; i < playerData.placematPositions.npcs.Length; i++)
				{
					var matPosition = playerData.placematPositions.npcs[i].matPosition;
					if (float.IsNaN(matPosition.x) || float.IsNaN(matPosition.y))
					{
						playerData.placematPositions.npcs[i].matPosition = Vector2.zero;
					}
				}
			}

		}
		
		// Called externally after a successful login
		public void SyncPlayerData(Action<bool> onSyncFinished)
		{
			// We can't sync without an internet connection
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				if (onSyncFinished != null)
				{
					onSyncFinished(false);
				}
				return;
			}
			
			if (dynamo == null)
			{
				// Fetched on the first sync and reused afterward, so the component must sit on the
				// same GameObject.
				dynamo = GetComponent<LannodexDynamoDB>();
			}
			
			// Let's try to retrieve the remote data, and update the local data if newer			
			Action<bool,bool,bool,LannodexPlayerData> onLoadFinished = (bool success, bool notFound, bool isCorrupt, LannodexPlayerData data) =>
			{
				if (success)
				{
					// Cleared before merging so the event reports only changes found by this
					// merge.
					isDataChanged = false;
					
					// Our save service needs to be smart here. Sometimes this method will be calling back much later on
					// on a slow network, and the user might have saved new data in the meantime. Also, we might have loaded
					// an incomplete set of data from our server. Let's always merge data.
					MergeRemoteData(data, onSyncFinished, false);
					
					if (CloudSyncSuccessfulEvent != null)
					{
						CloudSyncSuccessfulEvent(isDataChanged);
					}
					
					isDataChanged = false;
					
					cloudSyncSuccessful = true;
				}
				else
				{
					Debug.LogWarning("Dynamo failed to load player data, continuing with save. " + (notFound ? "Not found." : String.Empty) + (isCorrupt ? "Is corrupt." : String.Empty));
					// Without a usable remote record, the local data is pushed to the remote store
					// unmerged.
					SaveToDynamo(onSyncFinished);
				}

			};
			
			// Logged-in players are looked up by their FbService user id; otherwise the id stored
			// in the local save is used.
			if (FbService.instance.IsLoggedIn)
			{
				dynamo.LoadPlayerById(onLoadFinished, FbService.instance.UserID, true);
			}
			else
			{
				dynamo.LoadPlayerById(onLoadFinished, playerData.playerId, false);
			}
		}
		
		
		private void MergeRemoteData(LannodexPlayerData remoteData, Action<bool> onSyncFinished, bool isFirstTimeMerge = false)
		{
			string log = string.Empty;
			overwriteServerOnSave = false;
			
			if (!overwriteServerOnSave)
			{
				overwriteServerOnSave = false;
				
				// replace local player id with fb linked one
				if (FbService.instance.IsLoggedIn)
				{
					// The remote record was looked up by the FbService user id, so its playerId
					// replaces the local one.
					playerData.playerId = remoteData.playerId;
				}
				
				SyncLog("Local level: " + playerData.highestLevelCompletedIndex + "\nRemote level: " + remoteData.highestLevelCompletedIndex);
				
				if (playerData.highestLevelCompletedIndex != remoteData.highestLevelCompletedIndex)
				{
					isDataChanged = true;
				}
				
				// Level indices merge by taking the larger; for example, local 12 and remote 9
				// keep 12.
				playerData.highestLevelCompletedIndex = Mathf.Max(playerData.highestLevelCompletedIndex, remoteData.highestLevelCompletedIndex);
				
				if (playerData.lastLevelCompleted != remoteData.lastLevelCompleted)
				{
					isDataChanged = true;
				}
				
				playerData.lastLevelCompleted = Mathf.Max(playerData.lastLevelCompleted, remoteData.lastLevelCompleted);

				// If the remote level is higher, grab the remote level related variables
				playerData.currentLevelAttempts =			playerData.highestLevelCompletedIndex <= remoteData.highestLevelCompletedIndex ? remoteData.currentLevelAttempts : playerData.currentLevelAttempts;
				// After the Max above, this condition holds only when the remote index was at
				// least the local one. Ties therefore take the remote attempts, mission id and
				// progress, while local 12 against remote 9 keeps the local values.
				playerData.currentMissionId =				playerData.highestLevelCompletedIndex <= remoteData.highestLevelCompletedIndex ? remoteData.currentMissionId : playerData.currentMissionId;
				playerData.missionProgress =				playerData.highestLevelCompletedIndex <= remoteData.highestLevelCompletedIndex ? remoteData.missionProgress : playerData.missionProgress;

				// Hearts
				if (remoteData.heartReplenishStartTime > playerData.heartReplenishStartTime)
				{					
					Debug.Log("Taking remote heart data because " + remoteData.heartReplenishStartTime + " is after " + playerData.heartReplenishStartTime);
					
					// The heart count and its replenish start time move together, so the count
					// always matches the timer it was recorded with.
					playerData.hearts = remoteData.hearts;
					playerData.heartReplenishStartTime = remoteData.heartReplenishStartTime;
				}
				
				// The later unlimited-heart end time and the later daily-gift award time win, and
				// the larger gift streak wins.
				playerData.unlimitedHeartEndTime = 	playerData.unlimitedHeartEndTime > remoteData.unlimitedHeartEndTime ? playerData.unlimitedHeartEndTime : remoteData.unlimitedHeartEndTime;

				// Daily gift
				playerData.dailyGiftStreak =				playerData.dailyGiftStreak <= remoteData.dailyGiftStreak ? remoteData.dailyGiftStreak : playerData.dailyGiftStreak;
				playerData.dailyGiftLastTimeAwarded =		playerData.dailyGiftLastTimeAwarded > remoteData.dailyGiftLastTimeAwarded ? playerData.dailyGiftLastTimeAwarded : remoteData.dailyGiftLastTimeAwarded;
				
				// Coins
				Dictionary<string, int> addedTransactions = playerData.coinTransactions.Count < remoteData.coinTransactions.Count ? remoteData.coinTransactions : playerData.coinTransactions;
				// The dictionary with more entries becomes the base, and entries of the other that
				// are missing from it are copied in. On equal counts the local dictionary is the
				// base. The base dictionary is modified in place.
				Dictionary<string, int> mainTransactions = playerData.coinTransactions.Count >= remoteData.coinTransactions.Count ? remoteData.coinTransactions : playerData.coinTransactions;
				
				log = "Transactions length at start " + playerData.coinTransactions.Count;
				
				// Move any added transactions (earned while logged out) to the main transaction pool.
				for (int i = 0; i < mainTransactions.Count; i++)
				{
					// A Dictionary's Keys and Values enumerate in the same order, so ElementAt(i)
					// on each yields a matching key and amount.
					if (!addedTransactions.ContainsKey(mainTransactions.Keys.ElementAt(i)))
					{
						SyncLog("Transactions: Adding " + mainTransactions.Keys.ElementAt(i) + " to main list.");
												
						addedTransactions.Add(mainTransactions.Keys.ElementAt(i), mainTransactions.Values.ElementAt(i));
					}
				}
				
				log += "    |   Transactions length at end " + addedTransactions.Count;
				
				playerData.coinTransactions = addedTransactions;
				
				// Sum the transactions to get the final coin balance
				int sumOfTransactions = 0;
				for (int i = 0; i < playerData.coinTransactions.Count; i++)
				{
					sumOfTransactions += playerData.coinTransactions.Values.ElementAt(i);
				}
				
				log += "\nOld coin balance: " + playerData.coins + "    |    New coin balance: " + sumOfTransactions;
				
				SyncLog(log);
				
				// For example, local {a:100, b:-30} and remote {a:100, c:50} have equal counts, so
				// c is added to the local set and the balance becomes 100 - 30 + 50 = 120. A
				// negative sum is stored as 0.
				playerData.coins = sumOfTransactions >= 0 ? sumOfTransactions : 0;
				
				// Update this flag with the new overall level-related value.
				MissionInfo mission = m_missionDatabase.GetMissionInfoBasedOnPlayerLevel(playerData.highestLevelCompletedIndex);
				if (mission != null)
				{
					playerData.missionNpcNotYetAwarded = null;
				}
				


				// Boosters
				if (isFirstTimeMerge)
				{
					SyncLog("First time merge: combining booster quantities");
					// A first-time merge adds the remote quantities of the five listed booster
					// types to local stock instead of choosing one side.
					playerData.boosterInventory.Add(BoosterType.Aimline, remoteData.boosterInventory.GetQuantity(BoosterType.Aimline));
					playerData.boosterInventory.Add(BoosterType.MoreBubbles, remoteData.boosterInventory.GetQuantity(BoosterType.MoreBubbles));
					playerData.boosterInventory.Add(BoosterType.QueueExtend, remoteData.boosterInventory.GetQuantity(BoosterType.QueueExtend));
					playerData.boosterInventory.Add(BoosterType.RainbowBubble, remoteData.boosterInventory.GetQuantity(BoosterType.RainbowBubble));
					playerData.boosterInventory.Add(BoosterType.SuperFill, remoteData.boosterInventory.GetQuantity(BoosterType.SuperFill));
				}
				else
				{
					// Boosters, decide based on time.
					if (remoteData.boosterInventoryUpdatedOn > playerData.boosterInventoryUpdatedOn)
					{
						SyncLog("Updating local booster inventory to match more recently updated remote inventory");
						// Otherwise the inventory with the later update time replaces the other
						// wholesale; on equal times the local one is kept.
						playerData.boosterInventory = remoteData.boosterInventory;
					}
					else
					{
						SyncLog("Local booster inventory more recent, ignoring remote inventory.");
					}
				}
				
				// Totalboostersused
				if (isFirstTimeMerge)
				{
					// A first-time merge sums the use counts, while later merges keep the larger
					// value so a repeated sync does not add them again.
					playerData.totalBoostersUsed += remoteData.totalBoostersUsed;
				}
				else
				{
					playerData.totalBoostersUsed = playerData.totalBoostersUsed > remoteData.totalBoostersUsed ? playerData.totalBoostersUsed : remoteData.totalBoostersUsed;
				}
				
				// New bonus reward gear
				if (playerData.activeBonusMissionId == remoteData.activeBonusMissionId)
				{
					// Bonus progress merges only when both copies track the same bonus mission;
					// otherwise local progress stands. Completed bonus ids are unioned below.
					playerData.bonusMissionProgress = Mathf.Max(playerData.bonusMissionProgress, remoteData.bonusMissionProgress);
				}
				
				for (int i = 0; i < remoteData.completedBonusMissionIds.Count; i++)
				{
					if (!playerData.completedBonusMissionIds.Contains(remoteData.completedBonusMissionIds[i]))
					{
						playerData.completedBonusMissionIds.Add(remoteData.completedBonusMissionIds[i]);
					}
				}

				// Completed ftue ids are unioned, and this device's prefixed id is recorded,
				// before the version-gated fields.
				MergeCompletedFtues(playerData, remoteData);
				AddLocalSwrveID();

				// Version 2 fields merge only when the remote record was written at version 2 or
				// later, so older records cannot supply values for them.
				if (remoteData.saveVersion >= 2)
				{
					if (remoteData.timeOfInstall < playerData.timeOfInstall)
					{
						playerData.timeOfInstall = remoteData.timeOfInstall;
					}

					// The four rv fields move together from whichever copy has the later
					// rvLastViewTime.
					if (remoteData.rvLastViewTime > playerData.rvLastViewTime)
					{
						playerData.rvLastViewTime = remoteData.rvLastViewTime;
						playerData.rvLastBoosterType = remoteData.rvLastBoosterType;
						playerData.rvLastBoosterUsed = remoteData.rvLastBoosterUsed;
						playerData.rvViewsToday = remoteData.rvViewsToday;
					}

					if (remoteData.swrveIds != null)
					{
						for (int i = 0; i < remoteData.swrveIds.Count; i++)
						{
							if (!playerData.swrveIds.Contains(remoteData.swrveIds[i]))
							{
								playerData.swrveIds.Add(remoteData.swrveIds[i]);
							}
						}
					}
				}

				if (remoteData.saveVersion >= 3)
				{
					// Purchases merge like coin transactions: the longer list is the base, the
					// local list on equal counts. Entries are matched by date alone.
					List<IapPurchaseInfo> addedPurchases = playerData.iapPurchaseHistory.Count < remoteData.iapPurchaseHistory.Count ? remoteData.iapPurchaseHistory : playerData.iapPurchaseHistory;
					List<IapPurchaseInfo> purchasesToAdd = playerData.iapPurchaseHistory.Count >= remoteData.iapPurchaseHistory.Count ? remoteData.iapPurchaseHistory : playerData.iapPurchaseHistory;
					
					log = "Purchases length at start " + playerData.iapPurchaseHistory.Count;
					
					// Move any added transactions (earned while logged out) to the main transaction pool.
					for (int i = 0; i < purchasesToAdd.Count; i++)
					{
						IapPurchaseInfo info = addedPurchases.Find(t => t.date == purchasesToAdd[i].date);
						if (info == null)
						{
							SyncLog("Purchases: Adding " + purchasesToAdd[i].date + " (" + purchasesToAdd[i].sku + ") to main list.");
							addedPurchases.Add(purchasesToAdd[i]);
						}
					}
					
					log += "    |   Purchases length at end " + addedPurchases.Count;
					
					playerData.iapPurchaseHistory = addedPurchases;

				}
			}
			
			// Save validates and stores the merged data locally before the upload, and
			// onSyncFinished is reported from the upload callback.
			Save();
			SaveToDynamo(onSyncFinished);
		}

		private void AddLocalSwrveID()
		{
			if (playerData.swrveIds == null)
			{
				playerData.swrveIds = new List<string>();
			}

			// The id is stored with an "android:" prefix, and a duplicate is skipped, so repeated
			// syncs add it only once.
			string swrveId = "android:" + Sony.SonyGames.GetSwrveID();
			if (!playerData.swrveIds.Contains(swrveId))
			{
				playerData.swrveIds.Add(swrveId);
			}
		}

		private void MergeCompletedFtues(LannodexPlayerData playerData, LannodexPlayerData remoteData)
		{
			if (playerData == null)
			{
				LogIt.Error("LannodexSaveService", "null playerData");
				return;
			}
			
			if (remoteData == null)
			{
				LogIt.Error("LannodexSaveService", "null remoteData");
				return;
			}

			// Nothing is merged when the remote list is null or empty. Below, null or empty ids
			// are skipped and ids already present are not added again.
			if (remoteData.completedFtues == null || remoteData.completedFtues.Count <= 0)
			{
				return;
			}

			if (playerData.completedFtues == null)
			{
				LogIt.Error("LannodexSaveService", "Unexpected null completedFtues");
				playerData.completedFtues = new List<string>();
			}

			for (int i = 0; i < remoteData.completedFtues.Count; i++)
			{
				string ftueId = remoteData.completedFtues[i];
				
				if (string.IsNullOrEmpty(ftueId))
				{
					LogIt.Error("LannodexSaveService", "Received a null or empty completedFtue from remote");
					continue;
				}

				if (!playerData.completedFtues.Contains(ftueId))
				{
					playerData.completedFtues.Add(ftueId);
				}
			}
		}

		private void SaveToDynamo(Action<bool> onSaveComplete)
		{
			Action<bool> callback = (bool success) =>
			{
				// A failed upload is logged as a warning but is still reported to the caller as
				// false.
				if (!success)
				{
					LogIt.Warn("SaveToDynamo unsuccessful.");
				}
				
				if (onSaveComplete != null)
				{
					onSaveComplete(success);
				}
			};
			
			// Stamps this build's save version on every upload, so records written here pass the
			// version checks in MergeRemoteData.
			playerData.saveVersion = saveVersionOfThisBuild;
			dynamo.SavePlayer(callback, playerData);
		}
		
		// Used only for debugging this script
		private void SyncLog(string log)
		{
			if (showSyncLogs)
			{
				Debug.Log("-SYNC-\n" + log + "\n\n\n");
			}
		}
		
		/// <summary>
		/// Compared against remoteData.saveVersion in MergeRemoteData; 3 matches the highest
		/// version gate there.
		/// </summary>
		private int saveVersionOfThisBuild = 3;
	}
}
