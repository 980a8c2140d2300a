/*
 * Runs a single level in test mode. It picks a bubble shooter prefab by the level's game mode,
 * then initializes and loads it. On a win it shows the WinProgressPopup, whose confirm button
 * closes the popup and returns to the world map. CloseWinPopup removes the confirm handler that
 * OpenMivilinWinPopup added.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.ExampleProject;

namespace QuameVio.Lannodex
{
    public class LannodexTestGame : TestGame
    {
        /// <summary>
        /// Used instead of bubbleShooterPrefab for BossOnly and BossWithNpc levels.
        /// </summary>
        [SerializeField]
        private QuameVio.BubbleShooter.BubbleShooter m_segmentedBubbleShooterPrefab;

        /// <summary>
        /// A missing popupService is only logged here. The failure shows later, when
        /// OpenMivilinWinPopup refuses to open the win popup.
        /// </summary>
        public override void Init(string levelFileNameWithoutExt, ILevelData lData, PopupService popupService, LannodexGameplayHud hud)
        {
            if (popupService == null)
            {
                Debug.LogError("LannodexTestGame.Init received a null popupService.");
            }
            base.Init(levelFileNameWithoutExt, lData, popupService, hud);
        }

        /// <summary>
        /// lData is expected to be LannodexLevelData. The shooter is announced before Init and Load
        /// run, and Load always gets level index 0 with testing set to true.
        /// </summary>
        protected override BubbleShooter.BubbleShooter InitializeBubbleShooter(ILevelData lData)
        {
            LannodexLevelData sLevelData = lData as LannodexLevelData;
            Debug.Log("LannodexTestGame sees that this game mode is " + sLevelData.gameMode);

            BubbleShooter.BubbleShooter shooter = null;
            if (sLevelData.gameMode == GameMode.BossOnly.ToString() || sLevelData.gameMode == GameMode.BossWithNpc.ToString())
            {
                shooter = Instantiate(m_segmentedBubbleShooterPrefab);
            }
            else
            {
                shooter = Instantiate(bubbleShooterPrefab);
            }
            AnnounceBubbleShooterInstantiated(shooter);
            shooter.Init();
            shooter.Load(sLevelData, 0, true);
            return shooter;
        }

        /// <summary>
        /// Replaces the base win handling with the win popup.
        /// </summary>
        protected override void Win()
        {
            OpenMivilinWinPopup();
        }

        private void OpenMivilinWinPopup()
        {
            if (popupService == null)
            {
                Debug.LogError("LannodexTestGame did not have a popupService properly injected!");
                return;
            }

            WinProgressPopup winPopup = popupService.GetPopup<WinProgressPopup>("WinProgressPopup");
            winPopup.NextEvent += OnMivilinWinPopupConfirmClicked;
            winPopup.ShowBottomButtons();
            popupService.OpenPopup(winPopup);
        }

        private void OnMivilinWinPopupConfirmClicked()
        {
            CloseWinPopup();
            GoToWorldMap();
        }

        /// <summary>
        /// Fetches the popup by the same name, detaches the confirm handler so it does not stay
        /// subscribed, then closes the popup.
        /// </summary>
        private void CloseWinPopup()
        {
            WinProgressPopup winPopup = popupService.GetPopup<WinProgressPopup>("WinProgressPopup");
            winPopup.NextEvent -= OnMivilinWinPopupConfirmClicked;
            popupService.ClosePopup(winPopup);
        }
    }
}
