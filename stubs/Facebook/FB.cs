// Stand-in for the Facebook Unity SDK (Facebook.Unity: FB, AccessToken, delegates, HttpMethod, OGActionType,
// Utilities): a local sign-in service. Init succeeds. Login signs in the local test user named by the settings
// LANNODEX_FB_USER_ID and LANNODEX_FB_USER_NAME (defaults "1000000001", "Test User"); LANNODEX_FB_LOGIN=cancel
// makes every login come back cancelled. The session is kept, as the SDK keeps its token, so a later start is
// still signed in until LogOut. Graph calls, app requests and feed posts are answered from the local store
// (StandInFacebook, Application.persistentDataPath/facebook.json). Callbacks are called at once, inside the call,
// each through UnityPlayer.Guard (an exception in a callback is logged and counted, as Unity does); a Graph call
// (FB.API) is answered at the end of the frame, as an answer over the network comes after the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public enum OGActionType
	{
		SEND,
		ASKFOR
	}

	/// <summary>The signed-in user's token; null while nobody is signed in.</summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; }
		public string TokenString { get; }

		internal AccessToken(string userId)
		{
			UserId = userId;
			TokenString = "local-token-" + userId;
		}
	}

	public static class Utilities
	{
		/// <summary>True when the key is there and its value is a T.</summary>
		public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
		{
			if (dictionary != null && dictionary.TryGetValue(key, out var found) && found is T typed)
			{
				value = typed;
				return true;
			}
			value = default(T);
			return false;
		}
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return IsInitialized && AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>The app id the settings asset would hold; the stand-in has none of its own.</summary>
		public static string AppId
		{
			get { return "local-app"; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			AccessToken.CurrentAccessToken = StandInFacebook.SessionToken();
			if (onInitComplete != null)
			{
				UnityPlayer.Guard(() => onInitComplete());
			}
		}

		/// <summary>Logs the app activation (an analytics event on Facebook's side); the stand-in keeps nothing.</summary>
		public static void ActivateApp()
		{
			RequireInit();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			RequireInit();
			StandInFacebook.EndSession();
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			RequireInit();
			var result = IsLoggedIn
				? StandInFacebook.Graph(query, method, formData)
				: Result.Failure("An active access token must be used to query information about the current user.");
			// A Graph answer comes over the network: after the call, at the end of the frame.
			if (callback != null)
			{
				Action answer = null;
				answer = () => { UnityPlayer.LateFrame -= answer; Deliver(callback, result); };
				UnityPlayer.LateFrame += answer;
			}
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			SendRequest(message, null, null, to, filters, excludeIds, maxRecipients, data, title, callback);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			SendRequest(message, actionType, objectId, null, filters, excludeIds, maxRecipients, data, title, callback);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to,
			string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			SendRequest(message, actionType, objectId, to, null, null, null, data, title, callback);
		}

		/// <summary>Posts to the feed (the share dialog, accepted): the post is kept in the store.</summary>
		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
			string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			RequireInit();
			var result = IsLoggedIn
				? StandInFacebook.Post(toId, link, linkName, linkCaption, linkDescription, picture, mediaSource)
				: Result.Failure("Not logged in.");
			Deliver(callback, result);
		}

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			RequireInit();
			Result result;
			if (string.Equals(Environment.GetEnvironmentVariable("LANNODEX_FB_LOGIN"), "cancel", StringComparison.OrdinalIgnoreCase))
			{
				result = Result.Cancel();
			}
			else
			{
				AccessToken.CurrentAccessToken = StandInFacebook.StartSession(permissions);
				result = StandInFacebook.LoginResult(AccessToken.CurrentAccessToken);
			}
			Deliver(callback, result);
		}

		static void SendRequest(string message, OGActionType? actionType, string objectId, IEnumerable<string> to,
			IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title,
			FacebookDelegate<IAppRequestResult> callback)
		{
			RequireInit();
			var result = IsLoggedIn
				? StandInFacebook.Request(message, actionType, objectId, to, filters, excludeIds, maxRecipients, data, title)
				: Result.Failure("Not logged in.");
			Deliver(callback, result);
		}

		static void RequireInit()
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Facebook object is not yet loaded.  Did you call FB.Init()?");
			}
		}

		static void Deliver<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				UnityPlayer.Guard(() => callback(result));
			}
		}
	}
}
