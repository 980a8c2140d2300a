/*
 * Runs the title screen. It shows the age gate if no age is set, decides whether the Facebook
 * button shows, and sends the player to the collection scene. After a Facebook login it syncs
 * player data. It moves on when the sync reports back or after five seconds, whichever comes
 * first. Both buttons are locked under one key during a connection attempt and unlocked on error.
 * The back key opens an exit popup only when no popup is active, and confirming it quits.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class TitleScreenController : MonoBehaviour
    {
        [SerializeField]
        private LannodexSaveService saveService;
        [SerializeField]
        private QuameVio.BubbleShooter.PopupService m_popupService;
        [SerializeField]
        private Button m_playButton, m_facebookButton;
        
        [SerializeField]
        private string collectionSceneName = "Collection";

        /// <summary>
        /// Used both as the button lock key and as the log tag.
        /// </summary>
        private const string lockKey = "TitleScreenController";
        private ExitPopup m_exitPopup;

        [SerializeField]
        GameObject spaSplash;

        public void HandleFacebookLoginSuccess()
        {
            LannodexSaveService.cloudSyncSuccessful = false;
            saveService.SyncPlayerData(HandleFacebookAndPlayerSyncComplete);
            
            // The five-second timer runs alongside the sync; GoToGameplay stops all coroutines, so
            // a sync that finishes first cancels the timer.
            StartCoroutine(SyncAfterFacebookTimeoutRoutine());
        }

        private IEnumerator SyncAfterFacebookTimeoutRoutine()
        {
            yield return new WaitForSeconds(5f);
            this.GoToGameplay();
        }

        private void HandleFacebookAndPlayerSyncComplete( bool syncSuccess )
        {
            if(!syncSuccess)
            {
                LogIt.Error( lockKey, "error syncing player data after fb" );
            }
         
            this.GoToGameplay();
        }

        public void GoToGameplay()
        {
            // Stopping coroutines here keeps the pending timeout from loading the scene a second
            // time.
            StopAllCoroutines();
            BubbleShooter.LoadingScreen.LoadLevel( collectionSceneName );
            Sony.Analytics.DDNA_Basic_Event("smurfstitle_playButon");
        }

        public void StartFacebookConnection()
        {
            // Both buttons lock under the same key, so EndFacebookConnectionWithError releases
            // exactly these locks.
            m_facebookButton.GetComponent<ButtonLocker>().AddLock( lockKey );
            m_playButton.GetComponent<ButtonLocker>().AddLock( lockKey );
        }

        public void EndFacebookConnectionWithError()
        {
            m_playButton.GetComponent<ButtonLocker>().RemoveLock( lockKey );
            m_facebookButton.GetComponent<ButtonLocker>().RemoveLock( lockKey );
        }
      

        private void Awake()
        {
            // The splash shows only while lastLevelCompleted is 0.
            if(saveService.playerData.lastLevelCompleted == 0)
            {
                spaSplash.SetActive(true);
            }
        }

        private void Start()
        {
			// Sync starts with no callback; the scene does not wait for it.
			saveService.SyncPlayerData( null );
            Frameworks.Localization.Localization.DownloadFromCDN();
            this.InitializeScene();
		}

        private void Update()
        {
			if (Input.GetKeyUp(KeyCode.Escape) )
			{
				this.OnBackButton();
			}           
		}
        
        private void InitializeScene()
        {
            if (!CoppaCompliance.ageSet)
            {
                this.ShowAgeGatePopup();
            }
            
            m_playButton.gameObject.SetActive( true );

            // With no age set yet the button follows login state; a set age of thirteen or over
            // does the same, and any other age hides it.
            if (!CoppaCompliance.ageSet || CoppaCompliance.thirteenOrOver)
            {
                m_facebookButton.gameObject.SetActive(!FbService.instance.IsLoggedIn);
            }
            else
            {
                m_facebookButton.gameObject.SetActive(false);
            }
        }

        private void ShowAgeGatePopup()
        {
            var ageGatePopup = m_popupService.GetPopup<AgeGatePopup>("AgeGatePopup");
            ageGatePopup.AgeReceived += HandleAgeReceived;
            m_popupService.OpenPopup(ageGatePopup);
        }

        private void HandleAgeReceived(int age)
        {
            CoppaCompliance.SetAge(age);

            var ageGatePopup = m_popupService.GetPopup<AgeGatePopup>("AgeGatePopup");
            ageGatePopup.AgeReceived -= HandleAgeReceived;
            m_popupService.ClosePopup(ageGatePopup);

            // Once an age arrives, thirteen and over shows the button regardless of login state.
            if (CoppaCompliance.underThirteen) 
            {
                m_facebookButton.gameObject.SetActive(false);
            }
            else
            {
                m_facebookButton.gameObject.SetActive(true);
            }
        }

        private void HandleCancelExitPopup()
        {
            // Removing both handlers lets OnBackButton subscribe again next time without doubling
            // them.
            m_exitPopup.ConfirmEvent -= HandleConfirmExitPopup;
            m_exitPopup.CancelEvent -= HandleCancelExitPopup;
            m_popupService.ClosePopup( m_exitPopup );
        }

        private void HandleConfirmExitPopup()
        {
            m_exitPopup.ConfirmEvent -= HandleConfirmExitPopup;
            m_exitPopup.CancelEvent -= HandleCancelExitPopup;
            m_popupService.ClosePopup( m_exitPopup );
            Application.Quit();
        }

        private void OnBackButton()
        {
            // Ignored while any popup is open, so repeated presses don't stack exit popups.
            if (m_popupService.activePopup == null)
            {
                m_exitPopup = m_popupService.GetPopup<ExitPopup>( "ExitPopup" );
                m_exitPopup.ConfirmEvent += HandleConfirmExitPopup;
                m_exitPopup.CancelEvent += HandleCancelExitPopup;
                m_popupService.OpenPopup( m_exitPopup );
            }
        }
    }
}
