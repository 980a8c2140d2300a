/*
 * World map for this game mode. It adds a coin-count HUD during Init and routes level button
 * clicks to a level info popup. Playing from that popup closes it, stores the level index in the
 * game configuration and loads the gameplay scene with a map zoom. It can also run a cinematic
 * through the popup service and load the village scene. Each popup opened here subscribes handlers
 * that its close path removes again.
 */
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class MivilinMap : WorldMap
	{
		[SerializeField]
		private CinematicDatabase cinematicDatabase;

		[SerializeField]
		private string villageSceneName = "Village";
		[SerializeField]
		private CoinCountHud m_smurfberryCounterPrefab;
		[SerializeField]
		private RectTransform m_topHudAnchor;

		[SerializeField] private string cinemaPopupName = "CinematicPopup";
		[SerializeField] private string m_levelInfoPopupName = "LevelInfoPopup";

		[SerializeField] private MissionService m_missionService;
		[SerializeField] private MivilinDatabase m_lannodexDatabase;

		/// <summary>
		/// Creates the HUD before the base map's Init runs.
		/// </summary>
		public override void Init()
		{
			InstantiateSmurfberryHud();
			base.Init();
		}

		protected override void OnMapLevelButtonClicked(IMapLevelButton button)
		{
			OpenLevelInfoPopup(button.levelIndex);
		}

		/// <summary>
		/// Instantiates the HUD under the top anchor and resets its local scale and position so it
		/// sits at the anchor. It then gives the HUD the inventory component from the save
		/// service's GameObject.
		/// </summary>
		void InstantiateSmurfberryHud()
		{
			// Instantiate the smurfberry hud and inject the inventory.
			var hudInstance = Object.Instantiate(m_smurfberryCounterPrefab, m_topHudAnchor);
			hudInstance.transform.localScale = Vector3.one;
			hudInstance.transform.localPosition = Vector3.zero;
			hudInstance.inventory = saveService.GetComponent<MivilinInventory>();
		}

		private void PlayCinematic(CinematicData cinemaData)
		{
            if (cinemaData == null)
            {
                Debug.LogError("Cannot PlayCinematic(null)");
                return;
            }

			if (popupService == null)
			{
				Debug.LogError("Missing popupService. PlayCinematic cannot start the CinematicPopup");
				return;
			}

	        // The popup is looked up by its configured name; a missing popup service or popup is
	        // logged and stops playback.
	        var cinePopup = popupService.GetPopup<CinematicPopup>(cinemaPopupName);
			if (cinePopup == null)
			{
				Debug.LogError("Missing cinePopup. PlayCinematic cannot start the CinematicPopup.");
				return;
			}

	        // Subscribes before RunCinematic, because RunCinematic can raise DoneEvent straight
	        // away.
	        cinePopup.DoneEvent += OnCinemaDone;
	        popupService.OpenPopup(cinePopup);
	        cinePopup.RunCinematic(cinemaData);
		}


	    /// <summary>
	    /// Fetches the popup again by name to remove the handler and close it.
	    /// </summary>
	    private void OnCinemaDone()
	    {
            var cinePopup = popupService.GetPopup<CinematicPopup>(cinemaPopupName);
            cinePopup.DoneEvent -= OnCinemaDone;
			popupService.ClosePopup(cinePopup);
        }

		/// <summary>
		/// The popup is filled with objectives only when the mission service has a current mission;
		/// otherwise it opens with whatever data it already held.
		/// </summary>
		private void OpenLevelInfoPopup(int levelIndex)
		{
			var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
			if (mivilinLevelInfoPopup == null)
			{
                Debug.LogError("MivilinMap received a null mivilinLevelInfoPopup from the popupService.");
                return;
			}

			MissionInfo currentMissionInfo = m_missionService.GetCurrentMissionInfo();
			if (currentMissionInfo != null)
			{
				// The level database is 1-based, while map indexes start at 0. For example, map
				// level 0 reads level data 1.
				LannodexLevelData ld = LevelDatabase.GetLevelData(levelIndex + 1);
				ItemProgress[] ip = ld.GetLevelCollectObjectives();

				mivilinLevelInfoPopup.levelIndex = levelIndex;
				mivilinLevelInfoPopup.UpdateLevelInfoPopupData(ip, ld);
			}

            // These two subscriptions are undone in CloseLevelInfoPopup, which both the cancel and
            // play paths go through.
            mivilinLevelInfoPopup.PlayEvent += OnLevelInfoPopupPlayClicked;
            mivilinLevelInfoPopup.CancelEvent += CloseLevelInfoPopup;
            popupService.OpenPopup(mivilinLevelInfoPopup);
        }

        private void CloseLevelInfoPopup()
        {
            var mivilinLevelInfoPopup = popupService.GetPopup<MivilinLevelInfoPopup>(m_levelInfoPopupName);
			if (mivilinLevelInfoPopup == null)
			{
                Debug.LogError("MivilinMap received a null mivilinLevelInfoPopup from the popupService.");
                return;
			}

            mivilinLevelInfoPopup.PlayEvent -= OnLevelInfoPopupPlayClicked;
            mivilinLevelInfoPopup.CancelEvent -= CloseLevelInfoPopup;
            popupService.ClosePopup(mivilinLevelInfoPopup);
        }

        /// <summary>
        /// Closes the popup first so its handlers are removed before the scene changes. The
        /// configuration receives the 0-based index, while the level data uses index + 1.
        /// </summary>
        private void OnLevelInfoPopupPlayClicked(int levelIndex)
        {
        	// And now it's time to start playing the level, and hide this nasty map away.
        	CloseLevelInfoPopup();

			BaseGameInitializer.SetLevelConfiguration("levelIndex", levelIndex);

            // LevelDatabase levelIndex begins with 1, where MissionDatabase and these scripts lay out their arrays starting at 0.
			ILevelData levelData = LevelDatabase.GetLevelData(levelIndex+1);
			BaseGameInitializer.PlayLevelWithMapZoom(gameplaySceneName, levelData);
        }

		/// <summary>
		/// Loads the village scene through the shared loading screen.
		/// </summary>
		public void GoToVillage()
		{
			BubbleShooter.LoadingScreen.LoadLevel(villageSceneName);
		}
	}
}
