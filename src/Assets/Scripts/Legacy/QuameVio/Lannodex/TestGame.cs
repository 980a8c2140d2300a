/*
 * Game variant for trying out a single level file. Init records the file name, runs the shared
 * setup, then attaches a ForceAspectRatio to every camera outside the LoadingScreen layer. Wins
 * and losses open simple popups. There are no hearts, progress or saves. Replay is always allowed,
 * and pausing goes straight back to the world map.
 */
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.ExampleProject
{
	public class TestGame : Game
	{
		public string levelFileNameWithoutExt
		{
			get;
			private set;
		}

		public virtual void Init(string levelFileNameWithoutExt, ILevelData lData, PopupService popupService, LannodexGameplayHud hud)
		{
			this.levelFileNameWithoutExt = levelFileNameWithoutExt;
			Init(lData, popupService, hud);


			Camera[] cameras = FindObjectsOfType<Camera>();
			foreach (Camera cam in cameras)
			{
				// Cameras on the LoadingScreen layer are left untouched; each of the others gets a
				// new ForceAspectRatio with target aspect 0.5625.
				if (cam.gameObject.layer != LayerMask.NameToLayer("LoadingScreen"))
				{
					ForceAspectRatio orient = cam.gameObject.AddComponent<ForceAspectRatio>();
					orient.targetaspect = 0.5625f;
				}
			}
		}

		protected override BubbleShooter.BubbleShooter InitializeBubbleShooter(ILevelData lData)
		{
			BubbleShooter.BubbleShooter bubbleShooter = Instantiate(bubbleShooterPrefab);
			bubbleShooter.Init();
			// Loads with index 0 and true, where ActualGame passes its real index and false.
			bubbleShooter.Load(lData, 0, true);
			return bubbleShooter;
		}

		protected override void Win()
		{
			OpenWinPopup();
		}

		protected override void Lose()
		{
			OpenLosePopup();
		}

		protected override void Pause()
		{
			// No pause popup here: pausing ends the test and returns to the world map.
			GoToWorldMap();
		}

		void OpenWinPopup()
		{
			ConfirmPopup popup = popupService.GetPopup<ConfirmPopup>("WinPopup");
			popup.ConfirmEvent += OnWinPopupConfirmClicked;
			popupService.OpenPopup(popup);
		}

		void OnWinPopupConfirmClicked()
		{
			CloseWinPopup();
			GoToWorldMap();
		}

		void CloseWinPopup()
		{
			ConfirmPopup popup = popupService.GetPopup<ConfirmPopup>("WinPopup");
			popup.ConfirmEvent -= OnWinPopupConfirmClicked;
			popupService.ClosePopup(popup);
		}

		void OpenLosePopup()
		{
			ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("LosePopup");
			// The handlers are attached on open and detached in CloseLosePopup, so each open pairs
			// with one close.
			popup.ConfirmEvent += OnLosePopupReplayClicked;
			popup.CancelEvent += OnLosePopupQuitClicked;
			popupService.OpenPopup(popup);
		}

		void OnLosePopupQuitClicked()
		{
			CloseLosePopup();
			GoToWorldMap();
		}

		void OnLosePopupReplayClicked()
		{
			CloseLosePopup();
			Replay();
		}

		void CloseLosePopup()
		{
			ConfirmCancelPopup popup = popupService.GetPopup<ConfirmCancelPopup>("LosePopup");
			popup.ConfirmEvent -= OnLosePopupReplayClicked;
			popup.CancelEvent -= OnLosePopupQuitClicked;
			popupService.ClosePopup(popup);
		}
	}
}
