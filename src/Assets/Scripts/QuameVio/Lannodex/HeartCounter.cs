/*
 * HUD widget showing the heart count and a countdown, refreshed every frame from an IHeartService.
 * The service can be injected through the property. Otherwise, Start falls back to the serialized
 * HeartService. With no service, the widget hides itself. The buy button only raises
 * BuyMoreHeartsRequested for listeners to handle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.ExampleProject
{
	public class HeartCounter : MonoBehaviour
	{
		public event Action BuyMoreHeartsRequested;

		[SerializeField] Text m_countText;
		[SerializeField] Text m_timerText;
		[SerializeField] HeartService m_monoHeartService;
		[SerializeField] Button m_buyHeartsButton;

		IHeartService m_heartService;

		public IHeartService heartService
		{
			get { return m_heartService; } 
			set
			{
				// The visibility and text refresh below run on every assignment, even when the
				// same service is assigned again.
				if (value != m_heartService)
				{
					m_heartService = value;
				}

				if (m_heartService == null)
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);
					UpdateTimer();
					UpdateHeartCount();
				}
			}
		}

        private void Start()
		{
			// The fallback applies only when nothing was injected before Start.
			if (heartService == null && m_monoHeartService != null)
			{
				heartService = m_monoHeartService;
			}

			if (heartService == null)
			{
				Debug.LogWarning("HeartCounter expected an IHeartService to be injected!");
				// Deactivating the object also stops Update, so the per-frame refresh only runs
				// while a service is present.
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}

		void OnEnable()
		{
			m_buyHeartsButton.onClick.AddListener(HandleBuyHeartsButtonClicked);
		}

		void HandleBuyHeartsButtonClicked()
		{
			if (BuyMoreHeartsRequested != null)
				BuyMoreHeartsRequested();
		}

		void OnDisable()
		{
			m_buyHeartsButton.onClick.RemoveListener(HandleBuyHeartsButtonClicked);
		}

		private void Update()
		{
			UpdateTimer();
			UpdateHeartCount();

			UpdatePurchaseButton();
		}

		private void UpdatePurchaseButton()
		{
			// The button shows only below the cap: at 3 of 5 hearts it is visible, and at 5 of 5
			// it is hidden.
			bool showPurchaseButton = m_heartService.heartsRemaining < m_heartService.maxHearts;

			m_buyHeartsButton.gameObject.SetActive(showPurchaseButton);
		}

		void UpdateHeartCount()
		{
			if (heartService == null)
			{
				return;
			}
			else if(heartService.unlimitedHeartsActive)
			{
				// Unlimited hearts replace the number with an infinity sign.
				m_countText.text = "∞";
			}
			else
			{
				m_countText.text = heartService.heartsRemaining.ToString();
			}
		}

		void UpdateTimer()
		{
			if (heartService == null)
			{
				return;
			}
			else if (heartService.unlimitedHeartsActive)
			{
				m_timerText.text = heartService.unlimitedHeartsTimeLeft.Value.ToPrettyString();
			}
			else if (heartService.timeUntilNextHeart != null)
			{
				m_timerText.text = heartService.timeUntilNextHeart.Value.ToPrettyString();
			}
			else
			{
				m_timerText.text = QuameVio.Frameworks.Localization.Localization.GetText("Full");
			}
		}
	}
}
