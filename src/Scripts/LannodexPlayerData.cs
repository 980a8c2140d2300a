using QuameVio.ExampleProject;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace QuameVio.Lannodex
{
    // we need a container class since the original one is abstract
    public class LannodexPlayerData : PlayerData
    {
        public string playerId;

        // This should always match the game version of when the player data was last saved.
        public int saveVersion;

        public int coins;
	    /// <summary>
	    /// Keys are the 8-character GUID prefixes from AddCoins. Values are the requested signed
	    /// amounts.
	    /// </summary>
	    public Dictionary<string, int> coinTransactions = new Dictionary<string, int>();

		// How many boosters does the player have, and of what type?
		public int boosterInventoryUpdatedOn = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
		public Inventory<BoosterType> boosterInventory = new Inventory<BoosterType>();

		// How far in the story is this player?
		public string currentMissionId;
		public int lastLevelCompleted;
		public int currentLevelAttempts;

		public Dictionary<string, MissionProgress> missionProgress = new Dictionary<string, MissionProgress> ();

		// What value does this account have for Facebook event logging?
		public string facebookId;

	    // What is the player's bonus mission they are/have participated in?
        public string activeBonusMissionId;
		public int bonusMissionProgress;
		public bool bonusMissionAccepted;
		/// <summary>
		/// MinValue means no bonus mission end has been set.
		/// </summary>
		public DateTimeOffset bonusMissionEndDateTimeOffset = DateTimeOffset.MinValue; 
	    public List<string> completedBonusMissionIds = new List<string>();

		// What is the player's Daily Gift streak?  ie, how long since he actually redeemed it, if ever?
		public DateTimeOffset dailyGiftLastTimeAwarded = DateTimeOffset.MinValue;
		public int dailyGiftStreak = 0;

		// How many boosterrs did the player use today?  How many boosters does his avg session contain?
		public int totalBoostersUsed = 0;

		// How many rewarded video ads has the user viewed today?
		public int rvViewsToday = 0;
		/// <summary>
		/// MinValue means no rewarded video has been viewed.
		/// </summary>
		public DateTimeOffset rvLastViewTime = DateTimeOffset.MinValue;
		public BoosterType rvLastBoosterType = BoosterType.None;
		public bool rvLastBoosterUsed = false;

		// handle FTUE rewards -- was the FTUE rewarded?
		public List<string> completedFtues = new List<string>();
		/// <summary>
		/// Local time with its offset, captured at construction.
		/// </summary>
		public DateTimeOffset timeOfInstall = DateTimeOffset.Now;

		// What/where did the player put his placemats for the current LiveOps opponents?
		public PlacematModel placematPositions;

		// Tracks missions that award random NPCs, in case they cancel the app before the cards are done being revealed.
		public string missionNpcNotYetAwarded = null;

		// Is Mivilin Lily Unlocked?
		public bool mivilinLilyUnlocked;

		//Player iap purchase history
		public List<IapPurchaseInfo> iapPurchaseHistory = new List<IapPurchaseInfo>();

		// The ids that swrve populated
		public List<string> swrveIds;

        /// <summary>
        /// Counts only these five booster types; coin and unlimited-hearts boosters are not
        /// included.
        /// </summary>
        public int GetTotalBoosters()
        {
            var count = 0;
            count += this.boosterInventory.GetQuantity(BoosterType.Aimline);
            count += this.boosterInventory.GetQuantity(BoosterType.MoreBubbles);
            count += this.boosterInventory.GetQuantity(BoosterType.QueueExtend);
            count += this.boosterInventory.GetQuantity(BoosterType.RainbowBubble);
            count += this.boosterInventory.GetQuantity(BoosterType.SuperFill);
            return count;
        }
        
        public string Dump()
		{
			StringBuilder stringBuilder = new StringBuilder ();

			stringBuilder.Append (Dump ("playerId", this.playerId));
			stringBuilder.Append (Dump ("coins", this.coins));
			stringBuilder.Append (Dump("highestLevelCompletedIndex", this.highestLevelCompletedIndex));
			stringBuilder.Append (Dump ("currentMissionId", this.currentMissionId));
			stringBuilder.Append (Dump("currentLevelAttempts", this.currentLevelAttempts));
			stringBuilder.Append (Dump("lastLevelCompleted", this.lastLevelCompleted));
			stringBuilder.Append (Dump("boosterInventoryUpdatedOn", this.boosterInventoryUpdatedOn));
			stringBuilder.Append (Dump ("facebookId", this.facebookId));
            stringBuilder.Append(Dump("activeBonusMissionId", this.activeBonusMissionId));
			stringBuilder.Append(Dump("bonusMissionProgress", this.bonusMissionProgress));
			stringBuilder.Append(Dump("bonusMissionAccepted", this.bonusMissionAccepted));
            stringBuilder.Append(Dump("bonusMissionEndDateTimeOffset", this.bonusMissionEndDateTimeOffset));
			stringBuilder.Append(Dump("dailyGiftLastTimeAwarded", this.dailyGiftLastTimeAwarded));
			stringBuilder.Append(Dump("dailyGiftStreak", this.dailyGiftStreak));
			stringBuilder.Append(Dump ("missionNpcNotYetAwarded", this.missionNpcNotYetAwarded));
			stringBuilder.Append(Dump("mivilinLilyUnlocked", mivilinLilyUnlocked));
			return stringBuilder.ToString ();
		}

		private string Dump(string name, object value)
		{
			return string.Format("{0}: {1}\n", name, value);
		}

		/// <summary>
		/// Returns 0 when never awarded and null when already claimed on today's local date. If the
		/// last award was yesterday it returns the streak plus one; for example, a streak of 3
		/// gives 4. Otherwise it returns 1, which restarts the streak.
		/// </summary>
		public int? GetDailyGiftDay()
		{
            // Zero ticks is the DateTimeOffset.MinValue default.
            if(this.dailyGiftLastTimeAwarded.Ticks == 0) {
                // New player.
			    return 0;
			}

			DateTime dailyLast = this.dailyGiftLastTimeAwarded.LocalDateTime;
			DateTime cur_time = DateTimeOffset.Now.LocalDateTime;

			if(dailyLast.Date == cur_time.Date) {
                // Player alread claimed today.
			    return null;
			}

			// Yesterday is taken as the local time now minus 24 hours.
			DateTime cur_time_yesterday = cur_time - new TimeSpan(1,0,0,0);

			if(this.dailyGiftLastTimeAwarded.Date == cur_time_yesterday.Date) {
				// Last time awarded was yesterday.
			    return (this.dailyGiftStreak + 1);
			} else {
				// More than a day since last award was given.
			    return 1;
			}
		}
    }

	 // record of when in game purchase occurred
    public class IapPurchaseInfo 
    {
    	/// <summary>
    	/// One in-app purchase: when it happened, the sku, the price and the reward granted.
    	/// </summary>
    	public DateTime date;
    	public string sku;
    	public float price;
    	public int rewardAmount;
        
        public IapPurchaseInfo(DateTime date, string sku, float price, int rewardAmount)
        {
        	this.date = date;
        	this.sku = sku;
        	this.price = price;
        	this.rewardAmount = rewardAmount;
        }

    }
}
