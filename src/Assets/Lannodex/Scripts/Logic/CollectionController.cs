/*
 * Drives the collection screen. On start it subscribes to the save service's cloud-sync event,
 * syncs player data and levels, stamps booster inventory updates with a Unix time, fires an in-app
 * message trigger, refreshes local notifications and starts the background music. Button handlers
 * open the settings, about, leaderboard, mission progress and exit popups through the shared popup
 * service. Each of them attaches its event handlers on open and detaches the same ones on close.
 * InputLocker is the global gate: most handlers return early while OTHER input is locked, and the
 * leaderboard locks every input until it closes.
 */
using System;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace QuameVio.Lannodex
{
    public class CollectionController : MonoBehaviour
    {

		/// <summary>
		/// Exposes the serialized state machine reference read-only; the field is assigned in the
		/// inspector, not in this class.
		/// </summary>
		public PlayMakerFSM CollectionFSM { get {return m_collectionFSM;} }

		[SerializeField]
		private LannodexSaveService saveService;
		[SerializeField]
		private MissionService m_missionService;
        [SerializeField]
        private MivilinDatabase mivilinDatabase;
        [SerializeField]
		private PopupService                popupService;
        [SerializeField]
        private string                      mapSceneName = "WorldMap";
		[SerializeField]
        private string                      leaderboardSceneName = "Leaderboard";
		[SerializeField]
		private AudioClip                   m_defaultMusic;
		[SerializeField]
		private CollectionHudManager        m_hud;
		[SerializeField]
        private LannodexDynamoDB m_lannodexDyanmoDB;
		[SerializeField]
		private PlayMakerFSM m_collectionFSM;

        private ZDKUI zdkUI;

		/// <summary>
		/// Passed to the mission popup's start animation as its reference transform, so it must be
		/// assigned before OpenMissionProgressPopup runs.
		/// </summary>
		public Transform m_missionButtonTransform;

		/// <summary>
		/// Kept in a field so the close handler detaches from the same popup instance that the open
		/// handler attached to.
		/// </summary>
		private LannodexLeaderboardPopup m_lannodexLeaderboardPopup;
		/// <summary>
		/// Holds the exit popup between OnBackButton and whichever of the confirm or cancel
		/// handlers runs, so both detach from the instance that was opened.
		/// </summary>
		private ExitPopup m_exitPopup;
		/// <summary>
		/// Shared by the open and close lookups so both resolve the same popup.
		/// </summary>
		private const string missionProgressPopupKey = "MissionProgressPopup";

		private void Start()
        {
			// Subscribing before SyncPlayerData means the handler is already attached when the
			// sync reports success, even if it reports during the call.
			ListenToSaveSyncIfNotAlreadyDone();
			saveService.SyncPlayerData(HandleSavePlayerCallback);

			LevelDatabase.SyncLevelsFromServer();

            saveService.playerData.boosterInventory.onInventoryUpdated = () =>
            {
                // Stores whole seconds since the Unix epoch, truncated by the int cast, so 100.7
                // seconds becomes 100. The lambda is assigned with = and so replaces any earlier
                // onInventoryUpdated delegate rather than adding to it.
                saveService.playerData.boosterInventoryUpdatedOn = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            };

			// Tells the in-app messaging service that the collection screen opened; no parameters
			// are sent.
			Sony.SonyGames.FireInAppMessageTrigger("iam.screen.collectionOpened", null);

			LocalNotifications.RefreshTimedNotifications();
			// The clip arrives through HandleMusicDownload, which falls back to m_defaultMusic
			// when none is supplied.
			GameMusicAudioClips.GetMusicForCollectionScene(HandleMusicDownload);	

            // Looked up once here; the help-center branch of HandleSupportClickEvent needs a ZDKUI
            // in the scene when that branch is enabled.
            zdkUI = FindObjectOfType(typeof(ZDKUI)) as ZDKUI;
        }

        /// <summary>
        /// Removing before adding leaves at most one subscription from this controller, so the
        /// handler never runs twice for a single sync.
        /// </summary>
        private void ListenToSaveSyncIfNotAlreadyDone()
        {
			saveService.CloudSyncSuccessfulEvent -= HandleFirstTimeCloudSync;
			saveService.CloudSyncSuccessfulEvent += HandleFirstTimeCloudSync;
        }

        /// <summary>
        /// Runs at most once, because it unsubscribes itself first; later syncs, such as the one
        /// after a Facebook login, do not reach it. When the cloud data changed and the static
        /// success flag is still false, the Collection scene is reloaded so it rebuilds from the
        /// synced data, and the input lock is cleared so the reloaded screen accepts input.
        /// </summary>
        private void HandleFirstTimeCloudSync ( bool isDataChanged ) 
        {
            LogIt.Log ( "HandleFirstTimeCloudSync:" + isDataChanged );
			saveService.CloudSyncSuccessfulEvent -= HandleFirstTimeCloudSync;

			if ( isDataChanged && !LannodexSaveService.cloudSyncSuccessful )
            {
                LoadingScreen.LoadLevel ( "Collection" );
				InputLocker.Reset();
            }
        }    

		private void HandleMusicDownload(AudioClip clip)
		{
			// Unity's object-to-bool conversion treats both null and destroyed clips as false, so
			// either case plays m_defaultMusic.
			if ( clip )
			{
				AudioManager.instance.PlayBackgroundMusic(clip);
			}
			else
			{
				AudioManager.instance.PlayBackgroundMusic(m_defaultMusic);
			}
		}

		/// <summary>
		/// Only logs the sync result; the same callback serves the start-up sync and the resync
		/// after a Facebook login.
		/// </summary>
		private void HandleSavePlayerCallback ( bool obj ) 
        {
            LogIt.Log ( "HandleSavePlayerCallback got bool " + obj );
        }

		private void Update()
        {
            // Unity reports the Android back button as Escape; OnBackButton only acts when no
            // popup is active.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                OnBackButton();
            }

            // Pressing P closes the about and settings popups along the same path as the about
            // popup's daily gift request.
            if (Input.GetKeyDown(KeyCode.P))
            {
                HandleNewDailyGiftRequested();
            }
        }

        public void GoToMap()
        {
            LoadingScreen.LoadLevel(mapSceneName);
        }


        #region Settings Popup

        public void OpenSettingsPopup()
        {
            // Returns early while another flow, such as the leaderboard, has locked OTHER input.
            if (InputLocker.IsLocked(InputLocker.Inputs.OTHER))
            {
                return;
            }

            SettingsPopup popup = popupService.GetPopup<SettingsPopup>("SettingsPopup");
                
            // Handlers are attached only when the popup is not already showing. Each one is
            // removed before it is added, so a popup closed by some other route does not end up
            // with duplicate subscriptions. CloseSettingsPopup detaches the same five handlers, so
            // the two lists must be kept matched.
            if ( !popup.isOn )
            {
                popup.CloseEvent -= CloseSettingsPopup;
                popup.CloseEvent += CloseSettingsPopup;
                popup.BgmToggleEvent -= ToggleBgm;
                popup.BgmToggleEvent += ToggleBgm;
                popup.SfxToggleEvent -= ToggleSfx;
                popup.SfxToggleEvent += ToggleSfx;
                popup.AboutButtonClicked -= ShowAboutPopup;
                popup.AboutButtonClicked += ShowAboutPopup;
								popup.InviteFriendsClicked -= HandleInviteFriendsClicked;
                popup.InviteFriendsClicked += HandleInviteFriendsClicked;

                popupService.OpenPopup(popup);
                Sony.Analytics.DDNA_Basic_Event("collection_settingsOpened");
            }
        }

        /// <summary>
        /// Requested from inside the settings popup, which stays open, so it is opened through the
        /// front-of-queue call rather than OpenPopup.
        /// </summary>
        private void ShowAboutPopup()
        {
            AboutPopup popup = popupService.GetPopup<AboutPopup>("AboutPopup");
            if ( !popup.isOn )
            {
                popup.CloseEvent -= CloseAboutPopup;
				popup.CloseEvent += CloseAboutPopup;

                popup.DebugLevelMenuRequested -= HandleDebugMenuRequested;
                popup.DebugLevelMenuRequested += HandleDebugMenuRequested;

                popup.NewDailyGiftRequested -= HandleNewDailyGiftRequested;
                popup.NewDailyGiftRequested += HandleNewDailyGiftRequested;

                popup.SupportClickEvent -= HandleSupportClickEvent;
                popup.SupportClickEvent += HandleSupportClickEvent;

                popupService.OpenAndGoToFrontOfQueue(popup);
            }
        }

        /// <summary>
        /// Looks the popup up by key instead of keeping it in a field, detaches the four handlers
        /// that ShowAboutPopup attached, then closes it. Removing a handler that is not attached
        /// has no effect, so this also runs when the about popup was never opened, as it is from
        /// the P key.
        /// </summary>
        private void CloseAboutPopup()
        {
            AboutPopup popup = popupService.GetPopup<AboutPopup>("AboutPopup");
            popup.CloseEvent -= CloseAboutPopup;
            popup.DebugLevelMenuRequested -= HandleDebugMenuRequested;
            popup.NewDailyGiftRequested -= HandleNewDailyGiftRequested;
            popup.SupportClickEvent -= HandleSupportClickEvent;
            popupService.ClosePopup(popup);
        }
            
        /// <summary>
        /// Closes the about popup before settings, the reverse of their opening order, then loads
        /// the map scene.
        /// </summary>
        private void HandleDebugMenuRequested()
        {
            CloseAboutPopup();
            CloseSettingsPopup();
            GoToMap();
		}
        
        /// <summary>
        /// Only closes both popups; no gift logic runs here.
        /// </summary>
        private void HandleNewDailyGiftRequested()
        {
            CloseAboutPopup();
            CloseSettingsPopup();
        }

		private void HandleInviteFriendsClicked()
		{
			// Shared by the settings and leaderboard popups. With no network it raises the generic
			// no-internet event and skips the invite.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				NetworkServiceErrorHandler.CallGenericNoInternetEvent(null);
				return;
			}

			FbService.instance.InviteFriends("Invite more friends to play this game.", "Lannodex Bubble Story", HandleInviteFriendsCallback);
		}

		private void HandleInviteFriendsCallback(bool success)
		{
			
		}

		private void HandleSupportClickEvent()
        {
			// A USE_ZENDESK_CLIENT value of 1 selects the in-app help center; any other value
			// composes a support email instead.
			if ( GameConstants.GetInt ( "USE_ZENDESK_CLIENT" ) == 1 )
			{
				zdkUI.DisplayHelpCenter(true);
			}
			else 
			{
				string subject = WWW.EscapeURL("Lannodex Bubble Story");
				subject = subject.Replace("+","%20");

				string facebookId = string.Empty;
				// Prefers the live Facebook session, then a saved id marked as not logged in, then
				// a bare placeholder, so the message always shows which case applied.
				if (FbService.instance.IsLoggedIn)
				{
					facebookId = FbService.instance.UserID + " (Logged In)";
				}
				else if (!string.IsNullOrEmpty(saveService.playerData.facebookId))
				{
					facebookId = saveService.playerData.facebookId + " (Not Logged In)";
				}
				else
				{
					facebookId = "(Not Logged In)";
				}

				// The body carries the device id, Facebook id, device model and OS, and is escaped
				// the same way as the subject.
				string body = "Add any additional details of the issue here" + "\n\n" +
					"Device ID: " + SystemInfo.deviceUniqueIdentifier + "\n" +
					"Facebook ID: " + facebookId + "\n" +
					"Device Version: " + SystemInfo.deviceModel + "\n" +
					"OS: " + SystemInfo.operatingSystem;
				body = WWW.EscapeURL(body);
				body = body.Replace("+", "%20");

				string email = "support@helpdesk.example";

				string uriString = "mailto:" + email + "?" + "subject=" + subject + "&body=" + body;
				Application.OpenURL(uriString);
			}
        }

        private void ToggleSfx(bool on)
        {
            // The settings toggles only mute or restore full volume; no partial level is ever set
            // here.
            AudioManager.instance.SetSoundEffectsVolume(on ? 1f : 0f);
        }
        
        private void ToggleBgm(bool on)
        {
			AudioManager.instance.SetBackgroundMusicVolume(on ? 1f : 0f);
        }

        private void CloseSettingsPopup()
        {
            SettingsPopup popup = popupService.GetPopup<SettingsPopup>("SettingsPopup");
            popup.CloseEvent -= CloseSettingsPopup;
            popup.AboutButtonClicked -= ShowAboutPopup;
			popup.InviteFriendsClicked -= HandleInviteFriendsClicked;
            popup.BgmToggleEvent -= ToggleBgm;
            popup.SfxToggleEvent -= ToggleSfx;
            popupService.ClosePopup(popup);

            // Resets the shared deeplink flag on every close, whether or not a deeplink opened the
            // settings popup.
            Sony.Deeplinks.deeplinkPopupOpen = false;

            Sony.Analytics.DDNA_Basic_Event("collection_settingsClosed");
        }

        #endregion


        #region External Delegates
        private void OnEnable()
        {
            // The subscription follows the enable state, so a disabled or destroyed controller is
            // not called on login.
            FbService.instance.LoginSuccessEvent += HandleFacebookLogin;
        }

        private void OnDisable()
        {
			FbService.instance.LoginSuccessEvent -= HandleFacebookLogin;
        }

        private void HandleFacebookLogin()
        {
			// Clearing the static flag marks the earlier sync as not successful before a fresh
			// sync runs for the newly logged-in account.
			LannodexSaveService.cloudSyncSuccessful = false;

            saveService.SyncPlayerData(HandleSavePlayerCallback);
        }
        #endregion


		#region Check missions!

		private void OpenMissionProgressPopup(MissionInfo mInfo)
		{
			if (InputLocker.IsLocked(InputLocker.Inputs.OTHER))
			{
				return;
			}

			MissionPopupData mission = GetMissionProgress(mInfo);

			Debug.LogWarning ( "Show mission info! But there's no mission info popup yet..." );

			MissionProgressPopup popup = popupService.GetPopup<MissionProgressPopup>(missionProgressPopupKey);
			// Handlers are added without a prior removal and CloseMissionProgressPopup removes
			// them, so every open must be paired with that close or a later open would run them
			// twice.
			popup.CloseEvent += CloseMissionProgressPopup;
			popup.PlayEvent += HandleMissionProgressPopupPlay;
			// The data is filled in before the popup opens, and the animation starts only after it
			// is open.
			popup.PopulateMissionData(mission);
			popupService.OpenPopup(popup);

			popup.StartAnimationForMissionPopup(m_missionButtonTransform);
		}

		#endregion


	    #region leaderboards

		public void HandleLeaderboardButtonClicked()
		{
			if ( InputLocker.IsLocked ( InputLocker.Inputs.OTHER ))
			{
				return;
			}
			
            Sony.Analytics.DDNA_Basic_Event("collection_leaderboard");

			// Locks every input, so the IsLocked checks in this controller and the HUD return
			// early until HandleCloseLeaderboardEvent calls InputLocker.Reset.
			InputLocker.allowedInputs = InputLocker.Inputs.NONE;

            m_lannodexLeaderboardPopup = popupService.GetPopup<LannodexLeaderboardPopup>("LeaderboardPopup");
			m_lannodexLeaderboardPopup.CloseEvent += HandleCloseLeaderboardEvent;
			m_lannodexLeaderboardPopup.InviteFriendsClicked += HandleInviteFriendsClicked;
			popupService.OpenPopup(m_lannodexLeaderboardPopup);

			// Init receives the database component only after the popup is open.
			m_lannodexLeaderboardPopup.Init(m_lannodexDyanmoDB);
		}

		/// <summary>
		/// Undoes HandleLeaderboardButtonClicked step for step: it unlocks input and detaches both
		/// handlers from the stored instance before closing it.
		/// </summary>
		private void HandleCloseLeaderboardEvent()
		{
			InputLocker.Reset();

			m_lannodexLeaderboardPopup.CloseEvent -= HandleCloseLeaderboardEvent;
			m_lannodexLeaderboardPopup.InviteFriendsClicked -= HandleInviteFriendsClicked;
			popupService.ClosePopup(m_lannodexLeaderboardPopup);
		}
			

		#endregion


		private void HandleMissionProgressPopupPlay() 
		{
			CloseMissionProgressPopup();

			// Reset must come before HandleGameplayRequested, which returns early while PLAY_LEVEL
			// is locked.
			InputLocker.Reset();
			m_hud.HandleGameplayRequested();
		}

		private void CloseMissionProgressPopup() 
		{
			MissionProgressPopup popup = popupService.GetPopup<MissionProgressPopup>(missionProgressPopupKey);
			popup.CloseEvent -= CloseMissionProgressPopup;
			popup.PlayEvent -= HandleMissionProgressPopupPlay;
			popupService.ClosePopup(popup);
		}


		/// <summary>
		/// Builds the popup data from the mission id: item goals come from the mission service, and
		/// the start blurb key is translated through Localization.
		/// </summary>
		private MissionPopupData GetMissionProgress ( MissionInfo mInfo )
		{
            MissionPopupData missionDataForPopup = new MissionPopupData ();
			missionDataForPopup.itemGoals = m_missionService.GetItemGoals ( mInfo.missionId );
            
            missionDataForPopup.localizedBlurb = Localization.GetText(mInfo.missionStartBlurb);
            missionDataForPopup.missionId = mInfo.missionId;

            return missionDataForPopup;
        }

			//exit popup

		private void HandleCancelExitPopup()
		{
			// Both exit handlers detach the pair attached in OnBackButton, so the next back press
			// starts with no leftover subscriptions.
			m_exitPopup.ConfirmEvent -= HandleConfirmExitPopup;
			m_exitPopup.CancelEvent  -= HandleCancelExitPopup;
			popupService.ClosePopup(m_exitPopup);
		}

		/// <summary>
		/// Quits only after the popup is closed; Application.Quit has no effect in the editor.
		/// </summary>
		private void HandleConfirmExitPopup()
		{
			m_exitPopup.ConfirmEvent -= HandleConfirmExitPopup;
			m_exitPopup.CancelEvent  -= HandleCancelExitPopup;

			popupService.ClosePopup(m_exitPopup);
			Application.Quit();
		}

		/// <summary>
		/// Opens the exit prompt only when no popup is active, so Escape never stacks it over
		/// another popup.
		/// </summary>
		private void OnBackButton()
		{
			if (popupService.activePopup == null)
			{
				m_exitPopup = popupService.GetPopup<ExitPopup>("ExitPopup");
				m_exitPopup.ConfirmEvent += HandleConfirmExitPopup;
				m_exitPopup.CancelEvent  += HandleCancelExitPopup;
				popupService.OpenPopup(m_exitPopup);
			}
        }
    }
}
