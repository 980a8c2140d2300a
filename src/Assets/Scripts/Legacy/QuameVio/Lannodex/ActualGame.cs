/*
 * Runs one real level on top of Game. Init stores the level index and the save and heart services,
 * runs the shared setup and saves. A win records progress and the NPC to award, then saves. A loss
 * first offers a second chance; declining it costs a heart and opens the lose popup, whose buttons
 * replay or return to the world map while reporting the outcome to UserLevelStats. Quitting from
 * the pause popup after a shot also costs a heart. OnApplicationPause takes a heart while the app
 * is suspended mid-level and gives it back on resume.
 */
using OneSky;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.ExampleProject
{
	public class ActualGame : Game
	{
		public int levelIndex
		{
			get;
			protected set;
		}

		protected LannodexSaveService saveService;
		protected IHeartService heartService;

		/// <summary>
		/// Set by HandleLoseHeartWarningQuit so that the lose popup's handlers report the outcome
		/// as QUIT instead of LOST.
		/// </summary>
		bool didJustQuit;
		/// <summary>
		/// True once a heart has been taken for this level, either by OnApplicationPause or by
		/// quitting through the heart warning. OnApplicationPause checks it before deducting, so
		/// repeated pauses do not stack deductions, and it clears the flag when it hands the heart
		/// back.
		/// </summary>
		bool didDeductLife;

		public virtual void Init(int levelIndex, ILevelData lData, LannodexSaveService saveService, IHeartService heartService, PopupService popupService, LannodexGameplayHud hud)
		{

			Debug.Log("ActualGame.Init(" +levelIndex + ", LannodexSaveService, IHeartService, ...");
			// The fields are assigned before the shared Init chain runs, so anything that chain
			// calls, such as InitializeBubbleShooter reading levelIndex, already sees them.
			this.levelIndex = levelIndex;
			this.saveService = saveService;
			this.heartService = heartService;
			Init(lData, popupService, hud);
			saveService.Save();
		}


		protected override BubbleShooter.BubbleShooter InitializeBubbleShooter(ILevelData levelData)
		{
			BubbleShooter.BubbleShooter bubbleShooter = Instantiate(bubbleShooterPrefab);
			bubbleShooter.Init();
			// Loads the level with its real index and false as the third argument, where TestGame
			// passes 0 and true.
			bubbleShooter.Load(levelData, levelIndex, false);
			return bubbleShooter;
		}

		protected override void Win()
		{
			// Max keeps the best progress when an earlier level is replayed: with a stored 7 and
			// levelIndex 3, the value stays 7.
			saveService.playerData.highestLevelCompletedIndex = Mathf.Max(saveService.playerData.highestLevelCompletedIndex, levelIndex);
			LannodexBubbleShooter mivilinShooter = bubbleShooter as LannodexBubbleShooter;

			// If the shooter is not a LannodexBubbleShooter, the cast yields null. Progress is
			// still saved, but no NPC is queued for award.
			if (mivilinShooter == null)
			{
				LogIt.Error("ActualGame", "mivilinShooter is null");
			}
			else
			{
				Debug.Log("Player is collecting npcId " + mivilinShooter.npcIdToCollect);
				saveService.playerData.missionNpcNotYetAwarded = mivilinShooter.npcIdToCollect;
			}


			// Unlike the max above, this always follows the level just won: winning index 3 stores
			// 4, even after later levels were cleared.
			saveService.playerData.lastLevelCompleted = levelIndex + 1;

			saveService.Save();

			OpenWinPopup();
		}

		/// <summary>
		/// A loss only opens the second-chance offer. Hearts are touched only if the player
		/// declines it in OnSecondChancePopupCloseClicked.
		/// </summary>
		protected override void Lose()
		{
			OpenSecondChancePopup();

		}
		protected override void Pause()
		{
			OpenPausePopup();
		}

		/// <summary>
		/// The base versions only log an error, so a subclass is expected to supply the real win
		/// popup. OnWinPopupNextClicked relies on CloseWinPopup being overridden as well.
		/// </summary>
		protected virtual void OpenWinPopup()
		{
			LogIt.Error("ActualGame", "OpenWinPopup should have been overwritten");
		}


		protected virtual void CloseWinPopup()
		{
			LogIt.Error("ActualGame", "CloseWinPopup should have been overwritten");
		}

		protected virtual void OnWinPopupNextClicked()
		{
			CloseWinPopup();
			GoToWorldMap();
		}

		protected void OpenLosePopup()
		{
			MivilinLosePopup popup = popupService.GetPopup<MivilinLosePopup>("LosePopup");
			popup.ConfirmEvent += OnLosePopupReplayClicked;
			popup.CancelEvent += OnLosePopupQuitClicked;

			// The count is read when the popup opens, which comes after the heart removal on both
			// paths that lead here.
			popup.heartCount = heartService.heartsRemaining;
			popupService.OpenPopup(popup);
		}

		void OnLosePopupQuitClicked()
		{
			CloseLosePopup();
			GoToWorldMap();

			// didJustQuit picks QUIT when the lose popup was reached through the heart warning,
			// and LOST otherwise.
			UserLevelStats.FinishTracking(didJustQuit ? LevelOutcome.QUIT : LevelOutcome.LOST);

		}

		void OnLosePopupReplayClicked()
		{
			CloseLosePopup();

			// Replay needs at least one heart left. With zero hearts, the no-hearts hook runs
			// instead and nothing is reported to UserLevelStats.
			if (heartService.heartsRemaining > 0)
			{
				Replay();
				UserLevelStats.FinishTracking(didJustQuit ? LevelOutcome.QUIT : LevelOutcome.LOST, true);
			}
			else
			{
				OpenNoHeartsPopup();
			}
		}

		/// <summary>
		/// Hook for subclasses; the base only logs a warning.
		/// </summary>
		protected virtual void OpenNoHeartsPopup()
		{
			Debug.LogWarning("Nothing is happening!");
		}

		void CloseLosePopup()
		{
            ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("LosePopup");
			popup.ConfirmEvent -= OnLosePopupReplayClicked;
			popup.CancelEvent -= OnLosePopupQuitClicked;
			popupService.ClosePopup(popup);
		}

		protected virtual void OpenSecondChancePopup()
		{
			ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("SecondChancePopup");
			popup.ConfirmEvent += OnSecondChancePopupBuyClicked;
			popup.CancelEvent += OnSecondChancePopupCloseClicked;
			popupService.OpenPopup(popup);
		}

		protected virtual void OnSecondChancePopupBuyClicked()
		{
			CloseSecondChancePopup();

			// Resumes the same level through the shooter; no heart is spent on this path.
			bubbleShooter.SecondChance();
		}

		protected void OnSecondChancePopupCloseClicked()
		{
			CloseSecondChancePopup();
			// Declining the second chance costs a heart. A false result from RemoveHeart is only
			// logged, and the save and the lose popup still follow.
			var didRemoveHeart = heartService.RemoveHeart();
            Sony.Analytics.DDNA_Lives_Event(LifeEffector.LEVELLOST);
            if (didRemoveHeart == false)
			{
				LogIt.Error(this, "Why are we trying to remove a heart the player doesn't have?");
			}
			saveService.Save();
			OpenLosePopup();
		}

		protected virtual void CloseSecondChancePopup()
		{
			ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("SecondChancePopup");
			popup.ConfirmEvent -= OnSecondChancePopupBuyClicked;
			popup.CancelEvent -= OnSecondChancePopupCloseClicked;
			popupService.ClosePopup(popup);
		}

		void OpenLevelInfoPopup(int levelIndex)
		{
			LevelInfoPopup popup = popupService.GetPopup<LevelInfoPopup>("LevelInfoPopup");
			popup.levelIndex = levelIndex;
			popup.PlayEvent -= OnLevelInfoPopupPlayClicked;
			popup.CancelEvent -= OnLevelInfoPopupCancelClicked;
			popup.PlayEvent += OnLevelInfoPopupPlayClicked;
			popup.CancelEvent += OnLevelInfoPopupCancelClicked;

			popupService.OpenPopup(popup);
		}

		void OnLevelInfoPopupCancelClicked()
		{
			CloseLevelInfoPopup();

			GoToWorldMap();
		}

		void OnLevelInfoPopupPlayClicked(int levelIndex)
		{
			CloseLevelInfoPopup();
			Replay();
		}

		void CloseLevelInfoPopup()
		{
			LevelInfoPopup popup = popupService.GetPopup<LevelInfoPopup>("LevelInfoPopup");
			popup.PlayEvent -= OnLevelInfoPopupPlayClicked;
			popup.CancelEvent -= OnLevelInfoPopupCancelClicked;
			popupService.ClosePopup(popup);
		}

		void OpenPausePopup()
		{
			// Pausing is ignored while any popup is showing, so an app pause during the lose or
			// second-chance popup does not stack a pause popup on top.
			if (popupService.activePopup != null && popupService.activePopup.isOn)
			{
				return;
			}

			PausePopup popup = popupService.GetPopup<PausePopup>("PausePopup");
			popup.levelIndex = levelIndex;
			// The toggles reflect the current volumes: any volume above zero counts as on.
			popup.SetSfxToggleValue(AudioManager.instance.sfxVolume > 0f);
			popup.SetBgmToggleValue(AudioManager.instance.bgmVolume > 0f);

			// Handlers are detached before being attached, so reopening the popup never registers
			// a handler twice. Removing a handler that is not attached does nothing.
			popup.SfxToggleEvent -= OnPausePopupSfxToggled;
			popup.BgmToggleEvent -= OnPausePopupBgmToggled;
			popup.QuitEvent -= OnPausePopupQuitClicked;
			popup.CloseEvent -= OnPausePopupCloseClicked;

			popup.SfxToggleEvent += OnPausePopupSfxToggled;
			popup.BgmToggleEvent += OnPausePopupBgmToggled;
			popup.QuitEvent += OnPausePopupQuitClicked;
			popup.CloseEvent += OnPausePopupCloseClicked;

			popupService.OpenPopup(popup);
		}

		void OnPausePopupCloseClicked()
		{
			ClosePausePopup();
		}

		void OpenHeartWarningPopup()
		{
			ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("LoseHeartWarningPopup");
			popup.ConfirmEvent += HandleLoseHeartWarningQuit;
			popup.CancelEvent += HandleLoseHeartWarningClose;
			popupService.OpenPopup(popup);
		}

		void CloseHeartWarningPopup()
		{
			ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("LoseHeartWarningPopup");
			popup.ConfirmEvent     -= HandleLoseHeartWarningQuit;
			popup.CancelEvent      -= HandleLoseHeartWarningClose;
			popupService.ClosePopup(popup);
		}

		void HandleLoseHeartWarningClose()
		{
			CloseHeartWarningPopup();
			OpenPausePopup();
		}

		void HandleLoseHeartWarningQuit()
		{
			CloseHeartWarningPopup();
			// The flag is set here so that a later app pause in this level does not take another
			// heart.
			didDeductLife = true;
			heartService.RemoveHeart();
			saveService.Save();
			OpenLosePopup();
			Sony.Analytics.DDNA_Lives_Event(LifeEffector.LEVELQUIT);
            didJustQuit = true;
        }

		void OnPausePopupSfxToggled(bool isOn)
		{
			// Volume is all or nothing: 1 when the toggle is on and 0 when it is off.
			AudioManager.instance.SetSoundEffectsVolume(isOn ? 1f : 0f);
		}

		void OnPausePopupBgmToggled(bool isOn)
		{
			AudioManager.instance.SetBackgroundMusicVolume(isOn ? 1f : 0f);
		}

		void OnPausePopupQuitClicked()
		{
			ClosePausePopup();
			// Once a shot has been fired, the level counts as played, so quitting goes through the
			// heart warning. Before any shot, boosters are refunded and the player leaves at no
			// cost.
			if (bubbleShooter.bubbleLauncher.lastBubbleShot != null)
			{
				OpenHeartWarningPopup();
			}
			else
			{
				RefundBoosters();
				GoToWorldMap();
			}
		}

		void ClosePausePopup()
		{
			PausePopup popup = popupService.GetPopup<PausePopup>("PausePopup");
			popup.SfxToggleEvent -= OnPausePopupSfxToggled;
			popup.BgmToggleEvent -= OnPausePopupBgmToggled;
			popup.QuitEvent -= OnPausePopupQuitClicked;
			popup.CloseEvent -= OnPausePopupCloseClicked;
			popupService.ClosePopup(popup);
		}

		/// <summary>
		/// Unity calls this with true when the app is suspended and with false when it resumes.
		/// </summary>
		void OnApplicationPause(bool paused)
		{
			//if the gameplay isn't going, don't deduct, there's no reason to
			if (!bubbleShooter) { return; }
			// Nothing is taken before the first move or after the game is over, and in those cases
			// nothing is saved either.
			if (!bubbleShooter.didMakeAMove) { return; }
			if (bubbleShooter.isGameOver) { return; }

			if (paused)
			{
				Pause();
				//deduct now on pause because they might specifically try to trick the game by turning off the energy
				if (heartService != null &&
					heartService.heartsRemaining > 0 &&
					didDeductLife == false)
				{
					// heartsRemaining was already checked to be above zero, so a false result is
					// only logged; the flag is set either way.
					bool removed = heartService.RemoveHeart();
					if (removed == false)
					{
						Debug.LogError("Why are we trying to remove a heart the player doesn't have?");
					}
					didDeductLife = true;
				}
			}
			else
			{
				//give the life back since they played on
				if (didDeductLife)
				{
					// Resuming undoes the deduction: a player at 3 hearts drops to 2 while
					// suspended and is back at 3 on return.
					heartService.AddHeart();
					didDeductLife = false;
				}
			}

			// Saves after either branch, so the deduction or the refund is stored while the app is
			// suspended.
			saveService.Save();
		}

		/// <summary>
		/// Empty hook, called only when quitting from the pause popup before any shot.
		/// </summary>
		protected virtual void RefundBoosters()
		{

		}
	}
}
