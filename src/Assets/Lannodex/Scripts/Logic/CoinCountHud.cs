/*
 * Keeps the HUD's coin text in step with an inventory. The inventory setter and OnEnable subscribe
 * HandleCoinCountChanged to the inventory's CoinCountChanged, and OnDisable or a replaced
 * inventory removes that subscription. Each path writes the count through Localization.ConvertInt.
 * A null inventory hides the object, and the "+" button raises CoinShopRequested while the object
 * is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// The coin counter of the HUD: shows the inventory's coins as they change, asks for the coin shop from its
	/// "+" button, and plays the coin collect animation.
	/// </summary>
	public class CoinCountHud : MonoBehaviour
	{
		public event Action CoinShopRequested;

		private const string COLLECT_TRIGGER = "Collect";

		[SerializeField]
		private Text m_countText;
		[SerializeField]
		private Button m_coinShopButton;
		[SerializeField]
		private Animator m_animator;

		private MivilinInventory m_inventory;

		public MivilinInventory inventory
		{
			get { return m_inventory; }
			set
			{
				// Unsubscribes from the old inventory so that its changes stop reaching this
				// counter.
				if (m_inventory != null)
				{
					m_inventory.CoinCountChanged -= HandleCoinCountChanged;
				}

				m_inventory = value;

				if (m_inventory == null)
				{
					gameObject.SetActive(false);
					return;
				}

				// Activating the object may run OnEnable, which subscribes already; the
				// remove-then-add below leaves exactly one subscription whichever path ran. When a
				// parent is inactive, OnEnable subscribes later instead.
				gameObject.SetActive(true);
				if (isActiveAndEnabled)
				{
					m_inventory.CoinCountChanged -= HandleCoinCountChanged;
					m_inventory.CoinCountChanged += HandleCoinCountChanged;
				}
				UpdateCount(m_inventory.coinCount);
			}
		}

		private void OnEnable()
		{
			m_coinShopButton.onClick.AddListener(HandleCoinShopButtonClicked);
			if (m_inventory != null)
			{
				m_inventory.CoinCountChanged -= HandleCoinCountChanged;
				m_inventory.CoinCountChanged += HandleCoinCountChanged;
				UpdateCount(m_inventory.coinCount);
			}
		}

		private void OnDisable()
		{
			if (m_coinShopButton)
			{
				m_coinShopButton.onClick.RemoveListener(HandleCoinShopButtonClicked);
			}
			if (m_inventory != null)
			{
				m_inventory.CoinCountChanged -= HandleCoinCountChanged;
			}
		}

		public void PlayCoinCollectAnim()
		{
			if (m_animator)
			{
				m_animator.SetTrigger(COLLECT_TRIGGER);
			}
			if (m_inventory != null)
			{
				UpdateCount(m_inventory.coinCount);
			}
		}

		private void HandleCoinShopButtonClicked()
		{
			if (CoinShopRequested != null)
			{
				CoinShopRequested();
			}
		}

		private void HandleCoinCountChanged(int coinCount)
		{
			UpdateCount(coinCount);
		}

		private void UpdateCount(int coinCount)
		{
			// For example, 12500 shows as "12,500".
			m_countText.text = QuameVio.Frameworks.Localization.Localization.ConvertInt(coinCount);
		}
	}
}
