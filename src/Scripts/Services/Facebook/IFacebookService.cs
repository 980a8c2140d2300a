/*
 * Declares the game's Facebook wrapper as a service: initialization with a completion event, login
 * reported through start, success, cancel and failure events, user identity, a friends list
 * refreshed on request, profile pictures, feed sharing, app requests and raw Graph API calls.
 * Every method returns void, so outcomes reach callers through the declared events and callback
 * parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace QuameVio.Frameworks {
	public interface IFacebookService : IService {
		event Action FacebookInitDoneEvent;
		event Action<bool> FacebookHideUnityEvent;

		event Action LoginStartedEvent;
		event Action LoginSuccessEvent;
		event Action LoginCancelledEvent;
		/// <summary>
		/// Of the four login events, only the failure event carries data, a string.
		/// </summary>
		event Action<string> LoginFailedEvent;

		event Action FriendsListUpdated;

		void InitService();
		bool IsInitialized { get; }
		bool IsLoggedIn { get; }
		void Login(string[] permissions);
		void GetUserName(string userId, Action<string> callback);
		/// <summary>
		/// Takes permissions and an askNow flag and answers through a bool callback rather than a
		/// return value.
		/// </summary>
		void CheckPermission(string[] permissions, bool askNow, Action<bool> callback);
		void LogOut();

		// Debugging
		bool ShowDebugOutput { get; set; }

		string UserID { get; }
		string UserName { get; }

		// Facebook Methods
		void Feed(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null);

		bool DidGetFriendsRun { get; }
		/// <summary>
		/// UpdateFriendsList returns nothing; callers can watch FriendsListUpdated or check
		/// DidGetFriendsRun before reading Friends.
		/// </summary>
		void UpdateFriendsList();
		Dictionary<string, string> Friends { get; }
		void InviteFriends(string message, string title, Action<bool> callback = null);
		void GetProfilePicture(string p_userId, Action<string, Texture2D> callback = null);

		/// <summary>
		/// Sends a request with the given HttpMethod to a Graph API path with string key-value
		/// data, delivering an IGraphResult to the callback.
		/// </summary>
		void CallAPI(string path, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> data);

		/// <summary>
		/// Three overloads: this one targets recipients with filters, exclusions and a cap; the
		/// next two attach an Open Graph action type and object id, one with filters and a cap, one
		/// with an explicit recipient list.
		/// </summary>
		void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null);
		void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null);
		void AppRequest(string message, OGActionType actionType, string objectId, string[] toList = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null);

		void AskAllFriendsWhoPlayAppFor(string message, string item, string title, string data, FacebookDelegate<IAppRequestResult> callback);

		void SendItemToFriends(string message, string item, string[] friendIds, string data, string title, FacebookDelegate<IAppRequestResult> callback);

		void GetAppRequests(FacebookDelegate<IGraphResult> callback);
		void DeleteMessageId(string messageId, FacebookDelegate<IGraphResult> callback);


    } // IFacebookService interface
} // QuameVio.Frameworks namespace
