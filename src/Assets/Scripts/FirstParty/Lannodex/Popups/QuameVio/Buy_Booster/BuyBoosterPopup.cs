/*
 * Confirm/cancel popup that offers one booster for coins. DisplayBooster fills in the name, cost,
 * description and icon from the databases and keeps a reference to the player's inventory. The
 * player's coin count is then refreshed at each intro and outro phase, so the popup reflects a
 * balance that changes while it is open, for example after the purchase is confirmed.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
	public class BuyBoosterPopup : ConfirmCancelPopup {

		#region Private Unity Methods
		[SerializeField]
		private Text m_boosterNameText;
		[SerializeField]
		private Text m_boosterCoinCostText;
		[SerializeField]
		private Text m_boosterBlurbText;
		[SerializeField]
		private Text m_playerCoinCountText;
		[SerializeField]
		private Image m_boosterIconImage;

		[SerializeField]
		private IconDatabase m_iconDatabase;
		[SerializeField]
		private BoosterDatabase m_boosterDatabase;
		#endregion

		#region Unity Methods
		/// <summary>
		/// Each of the four lifecycle overrides refreshes the coin count before calling the base
		/// implementation.
		/// </summary>
		protected override void OnIntroStart() {
			UpdatePlayerCoinCount();

			base.OnIntroStart();
		}

		protected override void OnIntroEnd() {
			UpdatePlayerCoinCount();

			base.OnIntroEnd();
		}

		protected override void OnOutroStart() {
			UpdatePlayerCoinCount();

			base.OnOutroStart();
		}

		protected override void OnOutroEnd() {
			UpdatePlayerCoinCount();

			base.OnOutroEnd();
		}

		/// <summary>
		/// Does nothing until DisplayBooster has supplied an inventory, or when the text field is
		/// unassigned.
		/// </summary>
		private void UpdatePlayerCoinCount() {
			if (m_inventory != null && m_playerCoinCountText != null) {
				m_playerCoinCountText.text = m_inventory.coinCount.ToString();
			}
		}

		#endregion
		public Transform attachPoint;
		private MivilinInventory m_inventory;

		/// <summary>
		/// Call this before showing the popup. The stored inventory is what the lifecycle refreshes
		/// read later.
		/// </summary>
		public void DisplayBooster(BoosterType boost, MivilinInventory inventory) {
			m_inventory = inventory;

			m_boosterNameText.text = m_boosterDatabase.GetLocalizedName(boost);
			m_boosterCoinCostText.text = m_boosterDatabase.GetCoinCost(boost).ToString();
			m_boosterBlurbText.text = m_boosterDatabase.GetLocalizedDescription(boost);
			// The icon is looked up by the booster enum's name, so the icon database needs an
			// entry named exactly after each BoosterType value.
			m_boosterIconImage.sprite = m_iconDatabase.GetIcon(boost.ToString());
			m_playerCoinCountText.text = inventory.coinCount.ToString();
		}
	}
}
