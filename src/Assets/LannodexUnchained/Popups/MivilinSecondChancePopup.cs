/*
 * Second-chance offer popup. Setting playerCoinCount writes the localised value into the coin
 * text, and each intro start shows the SECOND_CHANCE_COST constant as the price.
 */
using UnityEngine;
using UnityEngine.UI;

using QuameVio.Frameworks.Localization;

namespace QuameVio.Lannodex
{
	public class MivilinSecondChancePopup : BubbleShooter.ConfirmCancelPopup
	{
		[SerializeField] private Text m_playerCoinText;
		[SerializeField] private Text m_buySecondLifeCoinsText;
		public Transform attachPoint;

		private int m_playerCoinCount;

		public int playerCoinCount
		{
			get { return m_playerCoinCount; }
			set
			{
				m_playerCoinCount = value;
				m_playerCoinText.text = Localization.ConvertInt(m_playerCoinCount);
			}
		}

		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			int cost = 0;
			// The success flag is ignored, so the price text shows whatever value TryGetInt leaves
			// in cost.
			GameConstants.TryGetInt( "SECOND_CHANCE_COST", out cost);

			m_buySecondLifeCoinsText.text = Localization.ConvertInt (cost);
		}
	}
}
