/*
 * Serializable player record holding hearts, extra hearts, replenish and unlimited-heart times,
 * and level progress. The version is a constant that is exposed but not stored.
 */
using System;

namespace QuameVio.ExampleProject
{
	[Serializable]
	public class PlayerData : QuameVio.BubbleShooter.IPlayerData, QuameVio.BubbleShooter.IHeart
	{
		public int hearts {get; set;}
		public int extraHearts { get; set; }
		public DateTimeOffset heartReplenishStartTime { get; set; }
		const string s_version = "0.1";
		public int highestLevelCompletedIndex;
		// Heart unlimited
		public DateTimeOffset unlimitedHeartEndTime { get; set; }

        public PlayerData()
		{
			// -1 means that no level has been completed yet.
			highestLevelCompletedIndex = -1;
			hearts = 0;
			extraHearts = 0;
		}

		public string version
		{
			get
			{
				return s_version;
			}
		}

        /// <summary>
        /// Each read builds a fresh record with 5 hearts and the replenish clock started now.
        /// </summary>
        public static PlayerData newPlayerData
        {
            get
            {
                var playerData = new PlayerData();
                playerData.hearts = 5;
                playerData.extraHearts = 0;
                playerData.heartReplenishStartTime = DateTimeOffset.Now;
                playerData.highestLevelCompletedIndex = -1;
                return playerData;
            }
        }

    }
}
