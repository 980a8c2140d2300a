/*
 * Wraps the Facebook Unity SDK behind IFacebookService. InitService must run first, because
 * FB.Init's callback is where an existing session is picked up, and the login and permission calls
 * check for initialization first. A successful init or login stores the user id and then starts
 * asynchronous Graph requests that fill UserName and Friends when they return, so those values can
 * lag behind LoginSuccessEvent and FacebookInitDoneEvent. Results reach callers through the class
 * events or through callbacks passed to each call. InviteFriends goes through Login by briefly
 * subscribing to its own login events. Failed lookups in GetUserName, CheckPermission and
 * GetProfilePicture reach the callback as "Unknown", false or a null texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;
using QuameVio.Lannodex;

namespace QuameVio.Frameworks
{
	public class BaseFacebookService : IFacebookService
	{
		#region Private Members
		private const string SFX_RES_PATH = "Lannodex_SFX_FacebookButton_Up";
		private AudioClip m_loginSuccessSfx = null;
		
		/// <summary>
		/// Set to true only after a friends fetch succeeds; LogOut does not reset it or the Friends
		/// dictionary.
		/// </summary>
		private bool m_didGetFriendsRun = false;
		private bool m_showDebugMessages = true;

		private string m_userID = string.Empty;
		private string m_userName = string.Empty;
		private Dictionary<string,string> m_friendsList = new Dictionary<string, string>();

		/// <summary>
		/// Audience filters passed to FB.AppRequest as List&lt;object&gt;: app users for
		/// AskAllFriendsWhoPlayAppFor, non-app users for InviteFriends.
		/// </summary>
		public static readonly List<object> FILTER_APP_USERS 	 = new List<object>{ "app_users" };
		public static readonly List<object> FILTER_NON_APP_USERS = new List<object>{ "app_non_users" };

		/// <summary>
		/// Codes sent through LoginFailedEvent for the checks Login makes before contacting the
		/// SDK; failures reported by the SDK pass its own error text instead.
		/// </summary>
		public static class ERRORS
		{
			public const string NO_INTERNET = "NO_INTERNET";
			public const string UNDERAGE = "UNDERAGE";
		}
		#endregion

		#region Interface IFacebookService
		public event Action FacebookInitDoneEvent;
		public event Action<bool> FacebookHideUnityEvent;

		public event Action LoginStartedEvent;
		public event Action LoginSuccessEvent;
		public event Action LoginCancelledEvent;
		public event Action<string> LoginFailedEvent;

		public event Action FriendsListUpdated;

		public void InitService()
		{
			FBDebug("InitService() - called.", false);

			m_loginSuccessSfx = Resources.Load<AudioClip>(SFX_RES_PATH);

			// HideUnity is passed as FB.Init's second argument, so the SDK calls it with whether
			// the game is shown whenever its own UI takes or gives back the screen.
			FB.Init(() => {
				FB.ActivateApp();

				if( FB.IsLoggedIn == true )
				{
					FBDebug("InitService() - User was logged in to Facebook already.", false);
					// A session cached by the SDK is restored here, so no LoginSuccessEvent fires
					// for it; the name and friends requests below run just as they do after a
					// fresh login.
					this.UserID = AccessToken.CurrentAccessToken.UserId;
					this.GetUserName("me", HandleGetUserNameCallback);
					UpdateFriendsList ();
				}
				else
				{
					FBDebug("InitService() - User was not logged in to Facebook.", false);
				}

				// Fires once the name and friends requests have been sent, not once they complete.
				if( FacebookInitDoneEvent != null )
				{
					FacebookInitDoneEvent ();
				}
			}, HideUnity);
		}

		public bool IsInitialized
		{
			get { return 	FB.IsInitialized; }
		}

		public bool IsLoggedIn
		{
			get { return IsInitialized && FB.IsLoggedIn; }	
		}

		public void Login(string[] permissions)
		{
			// The guards run in order: not initialized, already logged in, no network, under
			// thirteen. Only when all pass does LoginStartedEvent fire. The first two return
			// without raising any event, and the last two raise LoginFailedEvent with an ERRORS
			// code.
			if( IsInitialized == false )
			{
				FBDebug("Login - Not Initialized.  Call InitService()", true);
				return;
			}

			if( FB.IsLoggedIn == true )
			{
				FBDebug("Login - Already logged in or in the process of loggin in.", false);
				return;
			}

			if( Application.internetReachability == NetworkReachability.NotReachable )
			{
				if( LoginFailedEvent != null )
				{
					LoginFailedEvent( ERRORS.NO_INTERNET );
				}
				return;
			}

			if( CoppaCompliance.underThirteen )
			{
				if( LoginFailedEvent != null )
				{
					LoginFailedEvent( ERRORS.UNDERAGE );
				}
				return;
			}

			if( LoginStartedEvent != null )
			{
				LoginStartedEvent();
			}

			FB.LogInWithReadPermissions(permissions, (ILoginResult res) => {
				// Success needs no error, no cancel and, when present, is_logged_in true. With no
				// error, not cancelled and is_logged_in false, loggedOn ends false, so the else
				// branch raises LoginFailedEvent with a null error.
				bool loggedOn = string.IsNullOrEmpty(res.Error) && !res.Cancelled;
				FBDebug("Login Result: cancelled = " + res.Cancelled + ", error = " + res.Error, false);

				IDictionary<string,object> keyValues = res.ResultDictionary; 

				object retVal;
				if( keyValues.TryGetValue("is_logged_in", out retVal))
				{
					loggedOn = loggedOn && (bool)retVal;
				}
				if( loggedOn )
				{
					if( string.IsNullOrEmpty(res.Error) )
					{
						this.UserID = res.AccessToken.UserId;

						this.GetUserName("me", HandleGetUserNameCallback);
					
						UpdateFriendsList ();

						if( m_loginSuccessSfx != null )
						{
							AudioManager.instance.PlaySoundEffect( m_loginSuccessSfx );
						}
						
						if( LoginSuccessEvent != null )
						{
							LoginSuccessEvent();

							// If the scene has no LannodexSaveService, the Facebook id is not
							// written to player data.
							LannodexSaveService saveService = GameObject.FindObjectOfType<LannodexSaveService>();

							if( saveService != null )
							{
								saveService.playerData.facebookId = res.AccessToken.UserId;
								saveService.Save(null);
							}
						}
					}
					else
					{
						if( LoginFailedEvent != null )
						{
							LoginFailedEvent(res.Error);
						}
					}
				}
				else
				{
					if( res.Cancelled )
					{
						if( LoginCancelledEvent != null )
						{
							LoginCancelledEvent();
						}
					}
					else
					{
						if( LoginFailedEvent != null )
						{
							LoginFailedEvent(res.Error);
						}
					}
				}
			});
		}

		public void GetUserName(string userId, Action<string> callback)
		{
			// On a successful response that has no "name" key, the callback is not invoked at all.
			// Only an error or a cancel produces "Unknown".
			FB.API("/" + userId + "?fields=name", HttpMethod.GET, (IGraphResult res) => {
				if( string.IsNullOrEmpty(res.Error) && !res.Cancelled )
				{
					IDictionary<string,object> keyValues = res.ResultDictionary; 
					if( keyValues.ContainsKey("name") )
					{
						string name = keyValues["name"] as string;
						callback(name);
					}
				}
				else
				{
					FBDebug("GetUserName - Cannot retrieve the name - " + userId, false);
					callback("Unknown");
				}
			});
		}

		/// <summary>
		/// With askNow false it only reports whether every requested permission is granted. With
		/// askNow true a missing permission triggers one publish-permission login.
		/// </summary>
		public void CheckPermission(string[] permissions, bool askNow, Action<bool> callback)
		{
			if( IsInitialized == false )
			{
				FBDebug("Login - Not Initialized.  Call InitService()", true);
				callback(false);
				return;
			}

			FB.API("/me/permissions", HttpMethod.GET, delegate (IGraphResult res) {
				if( string.IsNullOrEmpty(res.Error) && !res.Cancelled )
				{
					FBDebug("CheckPermission - JSON = " + res.RawResult, false);

					var keyValues = res.ResultDictionary; 

					// Starts as true, so a response without a "data" list reports every permission
					// as granted.
					bool hasAllPermissions = true;

					if (keyValues.ContainsKey ("data")) 
					{
						var data = keyValues["data"] as List<object>;
						// A permission counts only if some entry matches its name and has status
						// "granted". For ["email","user_friends"] where email is granted and
						// user_friends is declined, the result is false.
						foreach( var incomingPermission in permissions )
						{
							bool permissionGranted = false;
							foreach (var item in data) 
							{
								var d = item as Dictionary<string, object>;
								if (d.ContainsKey ("permission")) 
								{
									if (d ["permission"] as string == incomingPermission) 
									{
										if (d.ContainsKey ("status") && d["status"] as string == "granted") 
										{
											permissionGranted = true;
										}
									}
								}
							}
							
							if( permissionGranted == false )
							{
								FBDebug("CheckPermission - Did not have permission - " + incomingPermission, false);
								hasAllPermissions = false;
							}
						}
					}

					if( askNow && (hasAllPermissions == false) )
					{
						// After the prompt, the permissions are checked again with askNow false,
						// so the user is asked at most once per call and the callback fires
						// exactly once.
						FB.LogInWithPublishPermissions(permissions, (ILoginResult result) => {
							if( string.IsNullOrEmpty(result.Error) )
							{
								CheckPermission(permissions, false, callback);
							}
							else
							{
								callback(false);
							}
						});
					}
					else
					{
						callback(hasAllPermissions);
					}
				}
				else
				{
					FBDebug("CheckPermission() - Failed with error - " + res.Error, false);
					callback(false);
				}

			}, null);
		}

		public void LogOut()
		{
			if( FB.IsLoggedIn )
			{
				FB.LogOut();
				// Clears the cached identity only when the SDK reports a session. Friends and
				// DidGetFriendsRun keep their last values.
				this.UserID = string.Empty;
				this.UserName = string.Empty;
			}
		}

		public bool ShowDebugOutput
		{
			get { return m_showDebugMessages; }
			set { m_showDebugMessages = value; }
		}

		public string UserID
		{
			get { return m_userID; }
			private set { m_userID = value; }
		}

		public string UserName
		{
			get { return m_userName; }
			private set { m_userName = value; }
		}

		public void Feed(string toId = "", Uri link = null, string linkName = "",
			string linkCaption = "", string linkDescription = "",
			Uri picture = null, string mediaSource = "",
			FacebookDelegate<IShareResult> callback = null)
		{
			if( IsLoggedIn )
			{
				FB.FeedShare(toId, link, linkName, linkCaption, linkDescription, picture, mediaSource, callback);
			}
		}

		public bool DidGetFriendsRun
		{
			get { return m_didGetFriendsRun; }
			private set { m_didGetFriendsRun = value; }
		}

		public void UpdateFriendsList ()
		{
			FB.API ("/me/friends?fields=id,first_name", HttpMethod.GET, delegate (IGraphResult getFriendsResult)
			{
				if (string.IsNullOrEmpty (getFriendsResult.Error) && getFriendsResult.Cancelled == false) 
				{
					IDictionary<string,object> keyValues = getFriendsResult.ResultDictionary;
					var dict = new Dictionary<string,string> ();
					 
					if (keyValues.ContainsKey ( "data" )) 
					{
						var incomingData = new List<object> ();
						incomingData = (List<object>)keyValues [ "data" ];

						if (incomingData != null) 
						{
							if (incomingData.Count > 0) 
							{
								foreach (var entry in incomingData) 
								{
									var data = ( Dictionary<string,object> ) entry;

									if( data != null )
									{
										// An entry without an id is stored under the empty string.
										// Dictionary.Add throws ArgumentException on a repeated
										// key, including two id-less entries.
										string id = data.ContainsKey("id") ? (string)data[ "id" ] : string.Empty;
										string name = (data.ContainsKey("first_name")) ? (string)data[ "first_name" ] : string.Empty;
										dict.Add (id, name);
									}
								}
							}
						}
					}

					// Clears the old dictionary before swapping in the new one, so any caller
					// still holding the previous Friends reference sees it emptied.
					Friends.Clear ();

					Friends = dict;

					DidGetFriendsRun = true;

					if (FriendsListUpdated != null) 
					{
						FriendsListUpdated();
					}
				} 
				else 
				{
					// On failure Friends and DidGetFriendsRun stay unchanged. A cancelled request
					// is not logged.
					if( !getFriendsResult.Cancelled )
					{
						FBDebug ("UpdateFriendsList() - Error getting friends. - " + getFriendsResult.Error, true);
					}
					return;
				}

			}, null);
		}

		public Dictionary<string,string> Friends
		{
			get	{ return m_friendsList; }
			private set { m_friendsList = value; }
		}

		public void InviteFriends(string message, string title, Action<bool> callback = null)
		{
			if( IsLoggedIn )
			{
				FB.AppRequest(message, null, FILTER_NON_APP_USERS, null, null, null, title, (IAppRequestResult res) => {

					if( string.IsNullOrEmpty(res.Error) && !res.Cancelled )
					{
						LogIt.Log( GetType() + "::InviteFriends() -  " + res.RawResult );

						if( callback != null )
						{
							callback(true);
						}
					}
					else
					{
						if( callback != null )
						{
							callback(false);
						}
					}
				});
			}
			else
			{
				// When not logged in, it logs in first and retries the invite from the login
				// success handler.
				InviteFriendsLogin(message, title, callback);
			}
		}

		private void InviteFriendsLogin(string message, string title, Action<bool> callback = null)
		{
			// Declared as null first so each lambda below can reference the others, including
			// itself through detachHandlers.
			Action handleLoginSuccess = null;
			Action<string> handleLoginFail = null;
			Action handleLoginCancel = null;

			// Each handler detaches all three, so only the first login outcome is handled and the
			// closures are not kept by the events afterwards.
			Action detachHandlers = () => {
				
				LoginSuccessEvent -= handleLoginSuccess;
				LoginFailedEvent -= handleLoginFail;
				LoginCancelledEvent -= handleLoginCancel;
			};

			handleLoginSuccess = () => {
				detachHandlers();

				this.InviteFriends(message, title, callback);
			};        
			
			handleLoginFail = (error) => {
				detachHandlers();

				LogIt.Error("BaseFacebookService", error);

				if( callback != null )
				{
					callback(false);
				}
			};
			
			handleLoginCancel = () => {
				detachHandlers();

				if( callback != null )
				{
					callback(false);
				}
			};

			LoginSuccessEvent += handleLoginSuccess;
			LoginFailedEvent += handleLoginFail;
			LoginCancelledEvent += handleLoginCancel;

			this.Login( new string[]{"public_profile", "email", "user_friends"});
		}

		public void GetProfilePicture (string p_userId, Action<string, Texture2D> callback = null)
		{
			// A null or empty id falls back to the current UserID, which is empty before login.
			if( string.IsNullOrEmpty(p_userId) )
			{
				p_userId = this.UserID;
			}

			FB.API("/" + p_userId + "/picture", Facebook.Unity.HttpMethod.GET, (Facebook.Unity.IGraphResult res) => {
				if( string.IsNullOrEmpty(res.Error) == false || res.Cancelled)
				{
					if( callback != null )
					{
						callback(p_userId, null);
					}
				}
				else
				{
					if( callback != null )
					{
						callback(p_userId, res.Texture);
					}
				}
			});
		}

		public void CallAPI(string path, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string,string> data)
		{
			// Does nothing when not logged in, and the callback is then never invoked. The
			// AppRequest overloads below follow the same rule.
			if( IsLoggedIn )
			{
				FB.API( path, method, callback, data );
			}
		}

		public void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if( IsLoggedIn )
			{
				FB.AppRequest( message, to, filters, excludeIds, maxRecipients, data, title, callback );
			}
		}

		public void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if( IsLoggedIn )
			{
				FB.AppRequest( message, actionType, objectId, filters, excludeIds, maxRecipients, data, title, callback );
			}
		}

		public void AppRequest(string message, OGActionType actionType, string objectId, string[] toList=null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback=null)
		{
			if( IsLoggedIn )
			{
				FB.AppRequest( message, actionType, objectId, toList, data, title, callback );
			}
		}

		public void AskAllFriendsWhoPlayAppFor(string message, string item, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			AppRequest(message, OGActionType.ASKFOR, item, FILTER_APP_USERS, null, null, data, title, callback);
		}

		public void SendItemToFriends(string message, string item, string[] friendIds, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			AppRequest(message, OGActionType.SEND, item, friendIds, data, title, callback);
		}

		public void GetAppRequests(FacebookDelegate<IGraphResult> callback)
		{
			this.CallAPI( "/me/apprequests", HttpMethod.GET, callback, null );
		}
			
		public void DeleteMessageId(string messageId, FacebookDelegate<IGraphResult> callback)
		{
			this.CallAPI( "/" + messageId, HttpMethod.DELETE, callback, null );
		}
		#endregion

		#region Private methods

		private void HideUnity(bool isGameShown)
		{
			FBDebug("HideUnity() - isGameShown = " + isGameShown, false);
			if( FacebookHideUnityEvent != null )
			{
				// Inverts the flag, so subscribers receive true when Unity should be hidden.
				FacebookHideUnityEvent(! isGameShown);
			}
		}

		/// <summary>
		/// Errors are always logged. Other messages appear only while ShowDebugOutput is true,
		/// which is the default.
		/// </summary>
		private void FBDebug(string message, bool isError = false)
		{
			if( isError )
			{
				LogIt.Error( "BaseFacebookService", GetType() + "::" +  message );
			}
			else if( ShowDebugOutput )
			{
				LogIt.Warn( this.GetType() + "::" +  message );
			}
		}

		private void HandleGetUserNameCallback( string userName )
		{
			this.UserName = userName;
		}
		#endregion
	}
}
