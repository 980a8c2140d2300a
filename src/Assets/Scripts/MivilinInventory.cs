/*
 * Keeps the player's coin balance inside the LannodexPlayerData held by the LannodexSaveService on
 * the same GameObject, which RequireComponent adds and Awake caches. RemoveCoins checks the
 * low-coin threshold and then passes a negated amount to AddCoins. AddCoins records a transaction,
 * clamps the balance at zero, notifies CoinCountChanged subscribers and reports analytics.
 * GetQuantity is a separate static table of booster amounts.
 */
using System;
using QuameVio;
using UnityEngine;

namespace QuameVio.Lannodex
{
    [RequireComponent(typeof(LannodexSaveService))]
    public class MivilinInventory : MonoBehaviour
    {
        private Action<int> m_CoinCountChanged;
        private LannodexSaveService m_saveService;

        public event Action<int> CoinCountChanged
        {
            add { m_CoinCountChanged += value; }
            remove { m_CoinCountChanged -= value; }
        }

        /// <summary>
        /// Looks up the save service again if it hasn't been cached. Returns -1 when the service or
        /// its playerData is missing.
        /// </summary>
        public int coinCount
        {
            get
            {
                if (m_saveService == null)
                {
                    m_saveService = GetComponent<LannodexSaveService>();
                    if (m_saveService == null)
                    {
                        Debug.LogError("MivilinInventory needs to be attached to the MivilinSaveService.");
                        return -1;
                    }
                }
                if (m_saveService.playerData == null)
                {
                    Debug.LogError("MivilinInventory got a null playerData from MivilinSaveService.");
                    return -1;
                }
                return m_saveService.playerData.coins;
            }
        }

        public void Awake()
        {
            m_saveService = GetComponent<LannodexSaveService>();
        }

        public int AddCoins(int amountToAdd, CoinEffector effector)
        {
			m_saveService.playerData.coins += amountToAdd;

			// coinTx tracking
	        m_saveService.playerData.coinTransactions.Add(Guid.NewGuid().ToString().Substring(0,8), amountToAdd);
			// negative coins
	        if (m_saveService.playerData.coins < 0) 
	        {
		        LogIt.Error("MivilinInventory","AddCoins resulted in negative coins.");
		        Debug.LogWarning ("We should not have negative smurfberries! Setting to zero.");
		        m_saveService.playerData.coins = 0;
	        }
            if (m_CoinCountChanged != null) 
			{
				m_CoinCountChanged(m_saveService.playerData.coins);
			}

			// Amounts tagged IGNORE change the balance but are not reported to analytics.
			if (effector != CoinEffector.IGNORE) 
			{
				Sony.Analytics.DDNA_Coins_Event (effector, amountToAdd);
			}

            return m_saveService.playerData.coins;
        }

		public int RemoveCoins (int amountToRemove, CoinEffector effector)
		{
			int smurfberryThreshold = GameConstants.GetInt ("LOW_COIN_THRESHOLD");
			// The low-coin message fires only when the balance goes from above the threshold to
			// below it. With a threshold of 100, 120 minus 30 fires it; 100 minus 10 does not, and
			// neither does 120 minus 20.
			bool fireEvent = m_saveService.playerData.coins  > smurfberryThreshold; 

			if ((m_saveService.playerData.coins  - amountToRemove) < smurfberryThreshold) 
			{
			    if (fireEvent)
			    {
					Sony.SonyGames.FireInAppMessageTrigger ("iam.lowCoinsReached", null);
				}
			}

			return AddCoins(-amountToRemove, effector);
		}

        /// <summary>
        /// Re-sends the current balance to subscribers without changing it.
        /// </summary>
        public void DispatchCoinCountChangedEvent()
        {
            if (m_CoinCountChanged != null)
            {
                m_CoinCountChanged(m_saveService.playerData.coins);
            }
        }

		// Used to get quantity for Booster inventory for a given type.
		public static int GetQuantity(BoosterType booster)
		{
			// Coin boosters map to coin amounts and unlimited-heart boosters to counts from 1 to
			// 8. Any type not listed returns 1.
			switch (booster)
			{
				case BoosterType.CoinsVeryBig:
					return 300;
				case BoosterType.CoinsBig:
					return 200;
				case BoosterType.CoinsMedium:
					return 100;
				case BoosterType.CoinsSmall:
					return 50;
				case BoosterType.CoinsTiny:
					return 10;
				case BoosterType.CoinsVerySmall:
					return 20;
				case BoosterType.None:
					return 0;
				case BoosterType.UnlimitedHeartsLong:
					return 8;
				case BoosterType.UnlimitedHeartsMedium:
					return 4;
				case BoosterType.UnlimitedHeartsShort:
					return 2;
				case BoosterType.UnlimitedHeartsVeryShort:
					return 1;
					
				default:
					return 1; // Some inventory is enough to start the game for this booster.
			}
		}
    }
}
