/*
 * Awards the daily gift when the collection state is entered, then shows the gift calendar.
 * OnEnter finishes early while the game is launching or when no gift day is due, and it stores a
 * streak of 0 for a day of 0 or less. Otherwise the award popup shows a box and a reward, which
 * are granted when the popup opens. Closing the popup either unlocks Lily or opens the calendar,
 * and closing the calendar finishes the action. Cancelling closes the award popup and finishes.
 */
using UnityEngine;
using System;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class DailyGiftAction : CollectionAction {
	public void CheatDay() {
	}

	private const bool CHEATING = false;

	/// <summary>
	/// Null when GetDailyGiftDay reports no gift due; otherwise it is the day shown and later
	/// stored as the streak.
	/// </summary>
	int? m_dailyGiftDay;
	DailyGiftAwardPopup m_awardPopup;
	DailyGiftCalendarPopup m_calendarPopup;
	PrizeBoxType m_boxType;
	BoosterType m_reward;
	MivilinUnlockPopup m_mivilinUnlockPopup;
	bool m_isUnlockingMivilinLily = false;

	public override void OnEnter () {
		base.OnEnter ();

		// We don't want to show a FTUE popup when the game is still loading.
		if (hud.IsGameLaunching) {
			Finish();
			return;
		}
		
		m_dailyGiftDay = saveService.playerData.GetDailyGiftDay();
		if (m_dailyGiftDay.HasValue) {
			// If we are waiting on the Day 1 popup, just proceed and give it on 
			// the next session.
			if (m_dailyGiftDay.Value <= 0) {
				// Writes a streak of 0, with the current time as the last award time.
				SetDailyGiftSaveData (0);
				saveService.Save ();
				Finish ();
				return;
			}
			OpenAwardPopup ();
		} else {
			Finish();
		}
	}
		
	private void OpenAwardPopup() {
		// The popup is built only when none is held; CloseAwardPopup sets the field back to null.
		if (m_awardPopup == null) {
			m_awardPopup = popupService.GetPopup<DailyGiftAwardPopup> ("DailyGiftAwardPopup");
			m_awardPopup.OpenEvent += HandleOpenEvent;
			m_awardPopup.CloseEvent += HandleCloseEvent;
		
			m_awardPopup.CancelEvent += HandleAwardCancelEvent;

			m_boxType = DailyGiftCalculator.GetBoxTypeForDay(m_dailyGiftDay.Value);
			// Day 7 replaces the calculated box with the Lily box until Lily is unlocked.
			if (!saveService.playerData.mivilinLilyUnlocked && m_dailyGiftDay.Value == 7) {
				m_boxType = PrizeBoxType.MivilinLily;
			}
			SetReward();
			m_awardPopup.DisplayDailyGift(m_boxType, m_reward, m_dailyGiftDay);
			popupService.OpenPopup(m_awardPopup);
		}
	}

	void SetReward() {
		// Redraws until the reward is not a booster locked at level highestLevelCompletedIndex +
		// 1, and accepts any reward without booster data on the first draw. With an index of 4, a
		// draw locked at level 5 is drawn again.
		do {
			m_reward = DailyGiftCalculator.GetGiftForBoxType (m_boxType);
		} while (boosterDatabase.HasBoosterData (m_reward) 
			&& boosterDatabase.BoosterIsLocked (m_reward, saveService.playerData.highestLevelCompletedIndex + 1));
	}
	
	/// <summary>
	/// The reward and streak are granted when the popup raises OpenEvent, not on close, so a cancel
	/// afterwards still keeps them.
	/// </summary>
	void HandleOpenEvent() {
		UpdateInventory (m_reward);
		SetDailyGiftSaveData (m_dailyGiftDay);
		
		saveService.Save ();
	}

	void UpdateInventory(BoosterType reward) {
		switch (reward) {
			case BoosterType.Aimline:
				saveService.playerData.boosterInventory.Add (BoosterType.Aimline, 1);
				break;
			case BoosterType.CoinsSingle:
			case BoosterType.CoinsTiny:
			case BoosterType.CoinsVerySmall:
			case BoosterType.CoinsSmall:
			case BoosterType.CoinsMedium:
			case BoosterType.CoinsBig:
			case BoosterType.CoinsVeryBig:
				// Coin rewards add the quantity MivilinInventory gives for that type, tagged as a
				// daily gift.
				int numCoins = MivilinInventory.GetQuantity(reward);
				coinInventory.AddCoins(numCoins, CoinEffector.DAILYGIFT);
				break;
			case BoosterType.MoreBubbles:
				saveService.playerData.boosterInventory.Add (BoosterType.MoreBubbles, 1);
				break;
			case BoosterType.QueueExtend:
				saveService.playerData.boosterInventory.Add (BoosterType.QueueExtend, 1);
				break;
			case BoosterType.RainbowBubble:
				saveService.playerData.boosterInventory.Add (BoosterType.RainbowBubble, 1);
				break;
			case BoosterType.SuperFill:
				saveService.playerData.boosterInventory.Add (BoosterType.SuperFill, 1);
				break;
			case BoosterType.UnlimitedHeartsVeryShort:
			case BoosterType.UnlimitedHeartsShort:
			case BoosterType.UnlimitedHeartsMedium:
			case BoosterType.UnlimitedHeartsLong:
				// Here the quantity counts hours; for example, 3 grants a TimeSpan of 3:00:00.
				int numHours = MivilinInventory.GetQuantity(reward);
				heartService.GrantUnlimitedHearts( new TimeSpan( numHours, 0, 0 ) );
				break;
			case BoosterType.ExtraHeart:
				heartService.AddExtraHeart ();
				break;
			case BoosterType.MivilinLilyBoosterOnce:
				// Only flags the unlock and moves the unlock origin to the gift; the unlock itself
				// waits for the popup to close.
				m_isUnlockingMivilinLily = true;
				hud.mainMissionHud.mivilinUnlockOriginTransform.position = m_awardPopup.GiftPosition;
				break;
			default:
				LogIt.Error ("DailyGiftAction", "Did not recognize award " + reward);
				break;
		}
	}

	void HandleAwardCancelEvent() {
		CloseAwardPopup ();
		Finish ();
	}

	void HandleCloseEvent() {
		CloseAwardPopup ();
		// The Lily path skips the calendar and sends UnlockLilyMivilinCustomEvent to the
		// collection FSM.
		if (m_isUnlockingMivilinLily) {
			m_isUnlockingMivilinLily = false;
			UnlockMivilinLily ();
		} else {
			OpenCalendarPopup ();
		}
	}

	void UnlockMivilinLily () {
		saveService.playerData.mivilinLilyUnlocked = true;
		saveService.Save();
		collectionController.CollectionFSM.SendEvent("UnlockLilyMivilinCustomEvent");
	}

	void CloseAwardPopup() {
		m_awardPopup.CloseEvent -= HandleCloseEvent;
		m_awardPopup.CancelEvent -= HandleAwardCancelEvent;
		m_awardPopup.OpenEvent -= HandleOpenEvent;
		popupService.ClosePopup (m_awardPopup);
		// Cleared so that a later OpenAwardPopup fetches the popup and subscribes again.
		m_awardPopup = null;
	}

	void OpenCalendarPopup() {
		m_calendarPopup = popupService.GetPopup<DailyGiftCalendarPopup> ("DailyGiftCalendarPopup");
		m_calendarPopup.isMivilinLilyUnlocked = saveService.playerData.mivilinLilyUnlocked;
		m_calendarPopup.dailyGiftDay = m_dailyGiftDay.Value;
		m_calendarPopup.CloseEvent += HandleCalendarCloseEvent;
		popupService.OpenPopup (m_calendarPopup);
	}

	void HandleCalendarCloseEvent() {
		m_calendarPopup.CloseEvent -= HandleCalendarCloseEvent;
		popupService.ClosePopup (m_calendarPopup);
		m_calendarPopup = null;

		// I was getting odd NPEs on the controllers' SaveData according to Crashlytics.
		// This was the only thing that made sense...
		if (Active) {
			Finish();
		}
	}

	void SetDailyGiftSaveData (int? newDailyGiftStreak) {
		// A null streak changes nothing; a negative one is logged but still written.
		if (newDailyGiftStreak != null) {
			if (newDailyGiftStreak < 0) {
				LogIt.Error("DailyGiftAction", "Why are we setting a newDailyGiftStreak of " + newDailyGiftStreak);
			}
			// If the saved award time is later than now, nothing is written, and the streak and
			// time keep their old values.
			if (DateTimeOffset.Now < saveService.playerData.dailyGiftLastTimeAwarded) {
				LogIt.Error("DailyGiftAction", "Now is the future.");
			} else {
				saveService.playerData.dailyGiftLastTimeAwarded = DateTimeOffset.Now;
				saveService.playerData.dailyGiftStreak = (int)newDailyGiftStreak;
			}
		}
	}
}

}
