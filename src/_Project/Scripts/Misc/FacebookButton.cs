/*
 * Drives a UI Button that connects to or disconnects from Facebook through the shared FbService
 * instance, showing localized status text and locking the button while initialization or login is
 * in progress. OnEnable subscribes to the service's login and init events and picks the starting
 * state, and OnDisable removes those subscriptions. A successful login updates the label and fires
 * the inspector events. It then syncs player data through LannodexSaveService and loads the
 * collection scene exactly once, when the sync reports back or after a ten-second fallback,
 * whichever comes first. On success it also sends an analytics event and asks the Graph API for
 * the user's email to pass on as PII when the age check allows it.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuameVio
{
	namespace Lannodex
	{
		public class FacebookButton : MonoBehaviour
		{
			/// <summary>
			/// Lock key this component adds and removes on ButtonLocker; the PII methods also use
			/// it as their log tag.
			/// </summary>
			protected const string lockKey = "FacebookButton";
			/// <summary>
			/// Scene that GoToGameplay loads after a login; set in the inspector.
			/// </summary>
			[SerializeField] string collectionSceneName = "Collection";
			/// <summary>
			/// Localization ids for the four label states: logged in, ready to connect,
			/// initializing and connecting.
			/// </summary>
			const string disconnectKey = "Log Out";
			const string connectKey = "Connect";
			const string initKey = "FacebookInitializing";
            const string connectingKey = "FacebookConnecting";

            /// <summary>
            /// Inspector hooks fired by the matching FbService event handlers below.
            /// </summary>
            public UnityEvent onLoginStarted;
			public UnityEvent onLoginSuccess;
			public UnityEvent onLoginFailed;
			public UnityEvent onLoginCancelled;

			/// <summary>
			/// Guards GoToGameplay so the scene loads once per login, even though both the sync
			/// callback and the timeout coroutine call it; OnLoginSuccess resets it.
			/// </summary>
			bool m_loadedNewScene = false;
			LannodexSaveService m_saveService = null;
			/// <summary>
			/// Looks up the save service in the scene on first use and caches it; if none exists it
			/// stays null and the lookup is retried on each access.
			/// </summary>
			LannodexSaveService saveService
			{
				get
				{
					if(m_saveService == null)
					{
						m_saveService = FindObjectOfType<LannodexSaveService>();
					}
					return m_saveService;
				}
			}
			Button m_button = null;
			ButtonLocker m_buttonLocker = null;
			Text m_buttonText = null;

			/// <summary>
			/// Frame of the last click or login result; HandleOnClick ignores any click on or
			/// before this frame.
			/// </summary>
			int m_lastClickedFrame = 0;

			/// <summary>
			/// Expects a Button on this GameObject and a Text below it; adds a ButtonLocker wired
			/// to the button if none is present, all before subclasses run OnAwake.
			/// </summary>
			void Awake()
			{
				m_button = GetComponent<Button>();
				m_buttonText = GetComponentInChildren<Text>();

				m_buttonLocker = GetComponent<ButtonLocker>();
				if(m_buttonLocker == null)
				{
					m_buttonLocker = gameObject.AddComponent<ButtonLocker>();
					m_buttonLocker.button = m_button;
				}

				OnAwake ();
			}

			/// <summary>
			/// Hook for subclasses, called at the end of Awake once the cached components are set.
			/// </summary>
			protected virtual void OnAwake()
			{
			}

			protected void Start()
			{
				LogIt.Log(Time.frameCount + " FacebookButton.Start is running");
			}

			/// <summary>
			/// Chooses the label state from the service: when not initialized it shows the
			/// initializing text and starts initialization, when logged in it shows the log-out
			/// text, and otherwise it shows the connect text.
			/// </summary>
			void InitializeButton()
			{
				if(!FbService.instance.IsInitialized)
				{
					SetUpButtonForInitializing();
				}
				else if(FbService.instance.IsLoggedIn)
				{
					SetUpButtonForAlreadyLoggedIn();
				}
				else
				{
					SetUpButtonForFreshLogin();
				}
			}

			protected void OnEnable()
			{
				// In this state the method returns before subscribing, so no handlers are
				// attached.
				if (!CoppaCompliance.ageSet || CoppaCompliance.underThirteen)
				{
					//If this button hasn't been shut down and Coppa is now saying it needs to be shut down
					//then deactivate it - this can happend if the player lies about their age
					if (gameObject.activeSelf)
					{
						gameObject.SetActive (false);
						return;
					}
				}

				// These subscriptions pair with the removals in OnDisable; InitializeButton comes
				// after them so the init-done handler is already attached when initialization may
				// start.
				m_button.onClick.AddListener(HandleOnClick);

				FbService.instance.LoginStartedEvent += HandleLoginStarted;
				FbService.instance.LoginSuccessEvent += HandleLoginSuccess;
				FbService.instance.LoginFailedEvent += HandleLoginFailed;
				FbService.instance.LoginCancelledEvent += HandleLoginCancelled;
				FbService.instance.FacebookInitDoneEvent += HandleFacebookInitDoneEvent;

				InitializeButton();
			}

			protected void OnDisable()
			{
				// Mirrors the age check in OnEnable, which returns before subscribing in the same
				// case, so there is nothing to remove.
				if (!CoppaCompliance.ageSet || CoppaCompliance.underThirteen)
					return;

				m_button.onClick.RemoveListener(HandleOnClick);

				FbService.instance.LoginStartedEvent -= HandleLoginStarted;
				FbService.instance.LoginSuccessEvent -= HandleLoginSuccess;
				FbService.instance.LoginFailedEvent -= HandleLoginFailed;
				FbService.instance.LoginCancelledEvent -= HandleLoginCancelled;
				FbService.instance.FacebookInitDoneEvent -= HandleFacebookInitDoneEvent;
			}

			/// <summary>
			/// Locks the button, shows the initializing text and asks the service to initialize;
			/// HandleFacebookInitDoneEvent later unlocks it.
			/// </summary>
			protected void SetUpButtonForInitializing()
			{
				m_buttonLocker.AddLock(lockKey);
				m_buttonText.text = Localization.GetText(initKey);
				FbService.instance.InitService();
			}

			/// <summary>
			/// Both ready states remove this component's lock so the button can be clicked again.
			/// </summary>
			void SetUpButtonForFreshLogin()
            {
                m_buttonLocker.RemoveLock(lockKey);
                m_buttonText.text = Localization.GetText(connectKey);
            }

            void SetUpButtonForAlreadyLoggedIn()
			{
                m_buttonLocker.RemoveLock(lockKey);
                m_buttonText.text = Localization.GetText(disconnectKey);
            }

            /// <summary>
            /// Stays locked while a login is in flight, until a success, failure or cancel handler
            /// resets the state.
            /// </summary>
            void SetUpButtonForConnectingInProgress()
            {
                m_buttonLocker.AddLock(lockKey);
                m_buttonText.text = Localization.GetText(connectingKey);
            }

            /// <summary>
            /// Moves the label from the initializing state to the logged-in or connect state, then
            /// lets subclasses react through OnInitDone.
            /// </summary>
            void HandleFacebookInitDoneEvent()
            {
                if(FbService.instance.IsLoggedIn)
                {
                    SetUpButtonForAlreadyLoggedIn();
                }
                else
                {
                    SetUpButtonForFreshLogin();
                }
                OnInitDone();
            }

			protected virtual void OnInitDone() { }

			/// <summary>
			/// Order matters: the label and inspector event update first, OnLoginSuccess then
			/// starts the data sync and scene change, and the analytics and PII requests run last.
			/// </summary>
			void HandleLoginSuccess()
			{
				m_lastClickedFrame = Time.frameCount;
				LogIt.Log("HandleLoginSuccess");
                SetUpButtonForAlreadyLoggedIn();
				onLoginSuccess.Invoke ();
                OnLoginSuccess();
				LogFacebookConnectedEvent (true);
			}

			/// <summary>
			/// Syncs player data after a successful login, then loads the collection scene
			/// </summary>
            protected virtual void OnLoginSuccess()
			{
				if (saveService != null)
				{
					// Resets the one-shot guard and the static cloud sync flag before the sync
					// starts; the coroutine makes sure the scene still changes if the sync
					// callback never arrives.
					m_loadedNewScene = false;
                    LannodexSaveService.cloudSyncSuccessful = false;
					saveService.SyncPlayerData(HandleFacebookAndPlayerSyncComplete);
					StartCoroutine(SyncAfterFacebookTimeoutRoutine());
				}
				else
				{
					LogIt.Error (this, "SaveService is not linked to Facebook button.  Facebook data will not transfer correctly.");
				}
			}

			/// <summary>
			/// Fallback path: after ten seconds it calls GoToGameplay, which does nothing if the
			/// sync callback already loaded the scene.
			/// </summary>
			IEnumerator SyncAfterFacebookTimeoutRoutine()
			{
				yield return new WaitForSeconds (10);
				GoToGameplay ();
			}
				
			/// <summary>
			/// The scene loads whether or not the sync succeeded; a failure is only logged.
			/// </summary>
			void HandleFacebookAndPlayerSyncComplete(bool syncSuccess)
			{
				if (!syncSuccess)
				{
					LogIt.Error ("TitleScreenController", "error syncing player data after fb");
				}
				GoToGameplay ();
			}

			/// <summary>
			/// The first caller wins: it sets the guard, stops the pending timeout coroutine and
			/// loads the scene through the loading screen. Example: if the sync finishes at 3
			/// seconds, the scene loads then and the 10-second coroutine never fires.
			/// </summary>
			void GoToGameplay()
			{
				if (!m_loadedNewScene)
				{
					m_loadedNewScene = true;
					StopAllCoroutines ();
					LoadingScreen.LoadLevel (collectionSceneName);
				}
			}

			/// <summary>
			/// Fires the inspector event, then locks the button with the connecting text.
			/// </summary>
			void HandleLoginStarted()
			{
				onLoginStarted.Invoke ();
                SetUpButtonForConnectingInProgress();
                LogIt.Log(Time.frameCount + " HandleLoginStarted on " + name);
			}

			/// <summary>
			/// Restores the state from the service, then removes the lock explicitly, so even the
			/// not-initialized branch, which adds the lock, ends with the button unlocked.
			/// </summary>
			void HandleLoginCancelled()
			{
				m_lastClickedFrame = Time.frameCount;
                LogIt.Log(Time.frameCount + " HandleLoginCancelled. Setting m_thisButtonClicked to false");
				InitializeButton();
				onLoginCancelled.Invoke ();
                m_buttonLocker.RemoveLock(lockKey);
                LogFacebookConnectedEvent (false);
			}

			/// <summary>
			/// Restores the label from the service state and raises the shared no-internet event
			/// with a null argument; obj is only logged.
			/// </summary>
			void HandleLoginFailed(string obj)
			{
				LogIt.Log("HandleLoginFailed(" + obj + ")");
				m_lastClickedFrame = Time.frameCount;
				onLoginFailed.Invoke ();
                InitializeButton();
				LogFacebookConnectedEvent (false);
				NetworkServiceErrorHandler.CallGenericNoInternetEvent(null);
			}

			/// <summary>
			/// Only success reports anything beyond a log line: it starts the email request for
			/// PII, then sends a custom analytics event with the active scene name and a level
			/// number.
			/// </summary>
			void LogFacebookConnectedEvent(bool success)
			{
				if (success)
				{
					AnnounceToSonyPii ();

					Dictionary<string, object> parms = new Dictionary<string, object>();
					parms.Add("placement", SceneManager.GetActiveScene().name);
					parms.Add("success", success);
					// Example: a highestLevelCompletedIndex of 4 reports levelNumber 6.
					parms.Add("levelNumber", FindObjectOfType<LannodexSaveService>().playerData.highestLevelCompletedIndex + 2);

					Sony.Analytics.DDNA_Custom_Event("facebookConnected", parms);
					Sony.SonyGames.FireInAppMessageTrigger("iam.social.facebookConnected", null);
				}
				else
				{
                    LogIt.Log(Time.frameCount + " Failed to connect to Facebook.");
				}
			}

			/// <summary>
			/// Skips the request when the age is unset or under thirteen; otherwise it asks the
			/// Graph API for the current user's email field, and HandleEmailCallback receives the
			/// reply.
			/// </summary>
			void AnnounceToSonyPii()
			{
				if (!CoppaCompliance.ageSet || CoppaCompliance.underThirteen)
				{
					LogIt.Error (lockKey,"Failing Coppa");
					return;
				}

				if(string.IsNullOrEmpty(FbService.instance.UserID))
				{
					LogIt.Error(lockKey,"null UserID");
				}

				LogIt.Log(Time.frameCount + " Attempting to get email for Sony PII with userId " + FbService.instance.UserID);
				FbService.instance.CallAPI("/" + FbService.instance.UserID + "?fields=email", HttpMethod.GET, HandleEmailCallback, null);
			}

			/// <summary>
			/// Accepts the email only if the result dictionary has an email entry that is a
			/// non-empty string containing both '@' and '.'. It then builds the PII sender on a new
			/// GameObject with the user id, app version and email, and sends only if the age check
			/// passes again. Any other outcome is logged, including every key and value of the
			/// result dictionary.
			/// </summary>
			void HandleEmailCallback(IGraphResult result)
			{
				LogIt.Log(Time.frameCount + " Got result from facebook for Sony PII.");
				object emailStringObject = null;
				if (result != null &&
				    result.ResultDictionary != null &&
				    result.ResultDictionary.TryGetValue ("email", out emailStringObject))
				{
					string emailString = emailStringObject as string;
					if (string.IsNullOrEmpty(emailString))
					{
						LogIt.Error (lockKey, "Unable to cast emailStringObject to email");
					}
					else if (emailString.Contains ("@") == false || emailString.Contains (".") == false)
					{
						LogIt.Error(lockKey, "received email is missing @ or .");
					}
					else
					{
						SPTNGPII getPiiSend = new GameObject().AddComponent<SPTNGPII>();
						string facebookId = FbService.instance.UserID;
						getPiiSend.setPlayerId(facebookId);
						getPiiSend.setProductVersion(Application.version);
						getPiiSend.setEmail(emailString);
						LogIt.Log (Time.frameCount + " Got email");
						if (CoppaCompliance.ageSet && CoppaCompliance.thirteenOrOver)
						{
							LogIt.Log (Time.frameCount + " Sending PII to sony.");
							getPiiSend.Send ();
						}
					}
				}
				else
				{
					if (result != null &&
					    string.IsNullOrEmpty (result.Error) == false)
					{
						LogIt.Error (lockKey, "Received " + result.Error);
					}

					if (result != null && result.ResultDictionary != null)
					{
						foreach(KeyValuePair<string, object> kvp in result.ResultDictionary)
						{
							LogIt.Log ("Key " + kvp.Key + ", Value: " + kvp.Value);
						}
					}

					LogIt.Log (Time.frameCount + " Unable to find email in pii response.");
				}
			}

			/// <summary>
			/// Permissions requested at login; a new array is built on each access.
			/// </summary>
			string[] m_permissions
			{
				get
				{
					string[] permissionsToReturn = new string[3]{ 
						"public_profile",
						"email",
						"user_friends"
					};
					return permissionsToReturn;
				}
			}

			/// <summary>
			/// Read-only accessors that give subclasses the components cached in Awake.
			/// </summary>
			protected Text buttonText
			{
				get
				{
					return m_buttonText;
				}
			}

			protected Button button
			{
				get
				{
					return m_button;
				}
			}

			protected ButtonLocker buttonLocker
			{
				get
				{
					return m_buttonLocker;
				}
			}

			/// <summary>
			/// Sends an analytics event on every click, before the same-frame check. When logged
			/// in, it logs out and shows the connect state at once. When initialized but logged
			/// out, it starts a login with the three permissions, and HandleLoginStarted locks the
			/// button once the service raises that event. When not initialized, it does nothing.
			/// </summary>
			void HandleOnClick()
			{
				LogIt.Log("HandleOnClick");
				Sony.Analytics.DDNA_Basic_Event (SceneManager.GetActiveScene().name.ToLower() + "_fbConnect");
				// Example: a click in frame 100 stores 100; another click in frame 100 returns
				// here, while one in frame 101 goes through.
				if(m_lastClickedFrame >= Time.frameCount)
				{
					return;
				}
				m_lastClickedFrame = Time.frameCount;

				if(FbService.instance.IsLoggedIn)
				{
					FbService.instance.LogOut();
                    SetUpButtonForFreshLogin();
                }
                else if(FbService.instance.IsInitialized)
                {
					FbService.instance.Login(m_permissions);
				}
			}
		}
	}
}
