/*
 * Daily gift popup: DisplayDailyGift shows the chest tier and booster, locks all input and reports
 * the gift day to analytics. Clicking Open raises OpenEvent, unlocks input, opens the chest, swaps
 * in the confirm button and fires an in-app message trigger carrying the streak. Confirm and
 * cancel only raise CloseEvent and CancelEvent.
 */
using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;
using Sony;
namespace QuameVio.Lannodex
{
	public class DailyGiftAwardPopup : AnimatorPopup
	{
		private int giftStreak;
		#region Popup Delegates
		public event Action CloseEvent;
		public event Action CancelEvent;
		public event Action OpenEvent;
		#endregion
		
		public Vector3 GiftPosition { get { return m_giftImage.transform.position; } }

		#region Public Methods
		private PrizeBoxType m_boxType;
		private BoosterType m_boosterGift;
		public void DisplayDailyGift(PrizeBoxType boxType, BoosterType award, int? dailyGiftDay)
		{
			// All input stays blocked until the Open button's handler calls InputLocker.Reset.
			InputLocker.allowedInputs = InputLocker.Inputs.NONE;
			m_boxType = boxType;
			m_boosterGift = award;
			ShowGift(m_boosterGift);
			ShowChestType(m_boxType);
			ShowClosedChest();
			ShowOpenbutton();
			if (dailyGiftDay != null)
			{
				// Maps the day onto a 1..7 streak: day 0 gives 1, day 6 gives 7 and day 7 wraps
				// back to 1. When the day is null, the previous value is kept (0 at first) and is
				// later sent with the open trigger.
				giftStreak = dailyGiftDay.GetValueOrDefault() % 7 + 1;
				Analytics.DDNA_Basic_Event("dailyGiftAwarded_day" + giftStreak);
			}
		}
		#endregion

		#region Private Methods
		private void ShowChestType(PrizeBoxType boxType)
		{
			for (int i = 0; i < m_bronzeChestObjects.Length; ++i)
				m_bronzeChestObjects[i].gameObject.SetActive(boxType == PrizeBoxType.Bronze);

			for (int i = 0; i < m_silverChestObjects.Length; ++i)
				m_silverChestObjects[i].gameObject.SetActive(boxType == PrizeBoxType.Silver);

			// Gold chest objects are also used for MivilinLily boxes.
			for (int i = 0; i < m_goldChestObjects.Length; ++i)
				m_goldChestObjects[i].gameObject.SetActive(boxType == PrizeBoxType.Gold || boxType == PrizeBoxType.MivilinLily);
		}

		/// <summary>
		/// The parameter hides the field of the same name, but the two hold the same value when
		/// called from DisplayDailyGift.
		/// </summary>
		private void ShowGift(BoosterType m_boosterGift)
		{
			//Special case for MivilinLilies, since they are not consumable boosters
			if (m_boosterGift == BoosterType.MivilinLilyBoosterOnce)
			{
				m_giftImage.sprite = m_iconDatabase.GetIcon("trappedMivilinLily");

				m_boosterQuantityText.text = string.Empty;
				return;
			}

			string boosterName = m_boosterGift.ToString();
			m_giftImage.sprite = m_iconDatabase.GetIcon(boosterName);
			int boosterCount = MivilinInventory.GetQuantity(m_boosterGift);
			// A count of 1 shows no number; only counts above 1 are printed.
			string boosterQuantityString = (boosterCount > 1) ? boosterCount.ToString() : String.Empty;
			//If its the unlimited hearts booster, use that message instead
			if (boosterName.ToLower().Contains("unlimitedhearts"))
			{
				// Unlimited hearts show a duration instead, for example a count of 2 becomes "+2"
				// followed by the localized hours abbreviation.
				boosterQuantityString = "+" + boosterCount + Localization.GetText(hoursKey);
			}
			m_boosterQuantityText.text = boosterQuantityString;
		}

		/// <summary>
		/// Listener registration is paired with OnDisable, so the handlers are attached only while
		/// the popup is active.
		/// </summary>
		private void OnEnable()
		{
			m_confirmButton.onClick.AddListener(HandleConfirmButtonClicked);
			m_cancelButton.onClick.AddListener(HandleCancelButtonClicked);
			m_openButton.onClick.AddListener(HandleOpenButtonClicked);
		}

		private void HandleConfirmButtonClicked()
		{
			if (CloseEvent != null)
				CloseEvent();
		}

		private void HandleCancelButtonClicked()
		{
			if (CancelEvent != null)
				CancelEvent();
		}

		private void OnDisable()
		{
			m_confirmButton.onClick.RemoveListener(HandleConfirmButtonClicked);
			m_cancelButton.onClick.RemoveListener(HandleCancelButtonClicked);
			m_openButton.onClick.RemoveListener(HandleOpenButtonClicked);
		}

		/// <summary>
		/// OpenEvent is raised before input is unlocked and before the chest visuals change.
		/// </summary>
		private void HandleOpenButtonClicked()
		{
			if (OpenEvent != null)
				OpenEvent();

			InputLocker.Reset();

			ShowOpenChest();
			ShowOkayButton();
			Analytics.DDNA_Basic_Event("dailyGiftAccepted");
			// trigger an in app message event
			string trigger = "iam.dailyGiftCollected";
			Dictionary<string, string> @event = new Dictionary<string, string>();
			@event.Add("streak", giftStreak.ToString());
			SonyGames.FireInAppMessageTrigger(trigger, @event);
		}

		private void ShowOpenbutton()
		{
			m_openButton.gameObject.SetActive(true);
			m_confirmButton.gameObject.SetActive(false);
		}

		private void ShowOkayButton()
		{
			m_openButton.gameObject.SetActive(false);
			m_confirmButton.gameObject.SetActive(true);
		}

		private void ShowOpenChest()
		{
			// The opening sound plays only when a clip is assigned.
			if (m_sfxGiftOpen != null)
				{AudioManager.instance.PlaySoundEffect(m_sfxGiftOpen);}
			m_openParent.gameObject.SetActive(true);
			m_closedParent.gameObject.SetActive(false);
		}

		private void ShowClosedChest()
		{
			m_openParent.gameObject.SetActive(false);
			m_closedParent.gameObject.SetActive(true);
		}
		#endregion

		#region Private Unity Methods
		[SerializeField]
		private Button					m_confirmButton;
		[SerializeField]
		private Button					m_cancelButton;
		[SerializeField]
		private Button					m_openButton;
		[SerializeField]
		private RectTransform			m_openParent;
		[SerializeField]
		private RectTransform			m_closedParent;
		[SerializeField]
		private RectTransform[]			m_bronzeChestObjects;
		[SerializeField]
		private RectTransform[]			m_silverChestObjects;
		[SerializeField]
		private RectTransform[]			m_goldChestObjects;
		[SerializeField]
		private Image					m_giftImage;
		[SerializeField]
		private AudioClip				m_sfxGiftOpen;

		[SerializeField]
		private Text					m_boosterQuantityText;
		[SerializeField]
		private IconDatabase			m_iconDatabase;
		#endregion

		private const string hoursKey = "HoursAbbreviation";
	}

}
