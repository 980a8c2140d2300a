/*
 * Confirm/cancel popup for buying a heart refill that shows the player's coins and the refill
 * cost.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
namespace QuameVio.Lannodex {
	public class BuyHeartRefillPopup : ConfirmCancelPopup {
		#region Private Unity Methods
		[SerializeField]
		private Text m_playerCoins;
		[SerializeField]
		private Text m_heartsCostText;
		#endregion
		
		/// <summary>
		/// Both numbers are formatted through Localization.ConvertInt; the caller must pass current
		/// values each time it shows the popup.
		/// </summary>
		public void UpdatePlayerCoins(int coins, int heartsRefillCost) {
			m_playerCoins.text = Localization.ConvertInt(coins);
			m_heartsCostText.text = Localization.ConvertInt(heartsRefillCost);
		}
	}
}
