/*
 * Single Facebook service on top of BaseFacebookService. It shares scores to the feed, sends and
 * asks for hearts through app requests, and limits hearts to one per friend per 24 hours.
 * ShareScore and both heart-sending methods first check device reachability. When offline they
 * raise ShareScoreFailedEvent or SendHeartsFailedEvent with "NO_INTERNET" instead of calling
 * Facebook. A successful send to a listed set of friends stores a UTC tick timestamp in
 * PlayerPrefs for each friend, and CanSendLifeToFriend reads it back. The obsolete score members
 * only log their results.
 */
using System;
using System.Collections.Generic;

using Facebook;
using Facebook.Unity;
using QuameVio.Frameworks;
using Frameworks = QuameVio.Frameworks;

public class FbService : BaseFacebookService
{

    /// <summary>
    /// Member names are sent as the request data via ToString, so renaming one changes what
    /// recipients receive.
    /// </summary>
    public enum MessageType
    {
        Undefined = 0,
        SentLife = 1,
        RequestLife = 2
    };

    /// <summary>
    /// Private, so the static instance field is the only instance; InitService runs during its
    /// creation.
    /// </summary>
    private FbService()
    {
        InitService();
    }

    // facebook single ton init
    public static readonly FbService instance = new FbService();

    public void ShareScore(string text, FacebookDelegate<IShareResult> callback = null)
    {
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            if(ShareScoreFailedEvent != null)
            {
                // Checked for null because the event may have no subscribers.
                ShareScoreFailedEvent("NO_INTERNET");
            }

            return;
        }

        Feed(
            string.Empty,
            GetAppUriLink,
            Frameworks.Localization.Localization.GetText("Lannodex Bubble Story "),
            string.Empty,
            text,
            GetAppImageUriLink,
            string.Empty,
            callback
        );
    }

    /// <summary>
    /// We will be tracking scores on Sony's servers.
    /// </summary>
    [Obsolete("We will be tracking scores on Sony's servers.")]
    public void ReportScore(int mivilinCount)
    {
        var data = new Dictionary<string, string>();
        data["score"] = mivilinCount.ToString();

        CallAPI(
            "/me/scores",
            HttpMethod.POST,
            HandleReportScoreResult,
            data
        );
    }

    /// <summary>
    /// We will be tracking scores on Sony's servers.
    /// </summary>
    [Obsolete("We will be tracking scores on Sony's servers.")]
    public void GetFriendScores()
    {
        if (!IsLoggedIn)
        {
            LogIt.Error(GetType().Name, "Cannot GetFriendScores if not IsLoggedIn");
            return;
        }

        string appId = FB.AppId;

        // Make a request to get scores
        string getScoresRequest = "/" + appId + "/scores";
        var data = new Dictionary<string, string>();
        // Sends the current access token with the request; the IsLoggedIn check above must pass
        // first.
        data["access_token"] = AccessToken.CurrentAccessToken.TokenString; // get access to scores for all friends that are playing.

        CallAPI(
            getScoresRequest,
            HttpMethod.GET,
            HandleGetFriendScoresResult,
            data
        );
    }

    /// Sends hearts to all friends
    public void SendHeartsToAllFriends(FacebookDelegate<IAppRequestResult> resultCallback)
    {
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            if(SendHeartsFailedEvent != null)
            {
                SendHeartsFailedEvent("NO_INTERNET");
            }
            return;
        }
        // Passes null as the recipient list, so the player picks friends in the dialog. Unlike
        // SendHeartsToListOfFriends, no per-friend timestamps are stored here.
        FB.AppRequest(
            Frameworks.Localization.Localization.GetText("SendHearts_text"),
            OGActionType.SEND,
            heartProductId,
            null,
            FbService.MessageType.SentLife.ToString(),
            Frameworks.Localization.Localization.GetText("FB_SelectFriends"),
            resultCallback
        );
    }

    /// Sends hearts to a list of friends 
    public void SendHeartsToListOfFriends(List<string> friendsToSendHeartTo, FacebookDelegate<IAppRequestResult> resultCallback)
    {
        if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            if(SendHeartsFailedEvent != null)
            {
                SendHeartsFailedEvent("NO_INTERNET");
            }
            
            return;
        }

        FB.AppRequest(
                Frameworks.Localization.Localization.GetText("SendHearts_text"),
                OGActionType.SEND,
                heartProductId,
                friendsToSendHeartTo,
                FbService.MessageType.SentLife.ToString(),
                Frameworks.Localization.Localization.GetText("FB_SelectFriends"),
                (IAppRequestResult result) =>
                {
                    UnityEngine.Debug.Log("Send hearts result :" + result.RawResult);
                    // Timestamps are written only if there is no error and the request wasn't
                    // cancelled; resultCallback runs either way.
                    if (String.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        for(int i=0; i<friendsToSendHeartTo.Count; i++)
                        {
                            long ticks = DateTime.UtcNow.Ticks;
                            // Key is the friend id plus the suffix, e.g. id "123" gives
                            // "123LIFE_PREF_TIMER"; the value is UTC ticks read back by
                            // CanSendLifeToFriend.
                            string key = friendsToSendHeartTo[i] + SEND_LIFE_PREF_KEY;

                            UnityEngine.PlayerPrefs.SetString(key, ticks.ToString());
                            UnityEngine.PlayerPrefs.Save();
                        }

                        // Counted once per successful request, not once per friend.
                        Sony.Analytics.DDNA_Lives_Event(LifeEffector.SENT);
                    }

                    if (resultCallback != null)
                    {
                        resultCallback(result);
                    }
                }
            );
    }

    const string heartProductId = "YOUR_HEART_OBJECT_ID";
    /// <summary>
    /// Suffix appended to a friend id to form the PlayerPrefs key holding the last heart sent to
    /// that friend.
    /// </summary>
    public const string SEND_LIFE_PREF_KEY = "LIFE_PREF_TIMER"; 
    
    [Obsolete("We will be tracking scores on Sony's servers.")]
    private void HandleGetFriendScoresResult(IGraphResult result)
    {
        UnityEngine.Debug.Log("Friends scores raw result: " + result.RawResult);
        
        if (!String.IsNullOrEmpty(result.Error))
        {
            LogIt.Error(GetType().Name, "HandleGetFriendScoresResult received error " + result.Error);
            return;
        }

        if (result.ResultDictionary == null)
        {
            LogIt.Error(GetType().Name, "HandleGetFriendScoresResult received a null ResultDictionary.");
            return;
        }

        // Expects "data" to be a list of dictionaries, each with a numeric "score" and a "user"
        // dictionary holding "name" and "id".
        UnityEngine.Debug.Log("data value has type " + result.ResultDictionary["data"].GetType());
        List<object> scoresList = result.ResultDictionary["data"] as List<object>;

        foreach (object score in scoresList)
        {
            var entry = score as Dictionary<string, object>;
            UnityEngine.Debug.Log("score has type " + entry["score"].GetType());
            long tempScore = (long)entry["score"];

            var user = entry["user"] as Dictionary<string, object>;
            string userName = user["name"] as string;
            string userId = user["id"] as string;
            
            UnityEngine.Debug.Log("Successfully got a score of " + tempScore + " for user " + userName + " with userId " + userId);
        }
    }

    [Obsolete("We will be tracking scores on Sony's servers.")]
    private void HandleReportScoreResult(IGraphResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
            UnityEngine.Debug.LogError(result.RawResult);
            LogIt.Error(GetType().Name, "HandleReportScoreResult got " + result.Error);
            return;
        }
    }

    /// ask your all friends who plays the game for lives
    public void AskFriendsForHearts()
    {
        // Goes only to friends who also play the app; the result is only logged.
        AskAllFriendsWhoPlayAppFor(
            "Ask your friends for lives",
            heartProductId,
            MessageType.RequestLife.ToString(),
            Frameworks.Localization.Localization.GetText("FB_AskForLives"), 
                (IAppRequestResult result) =>
            {
                UnityEngine.Debug.Log(GetType() + "::AskFriends() returned - " + result.RawResult);
            });
    }

    
    public bool CanSendLifeToFriend(string userId)
    {
        //can not send life to self
        if (userId == UserID)
        {
            // The player can never send a life to themselves.
            return false;
        }

        string key = userId + SEND_LIFE_PREF_KEY;
        // A missing key reads as "0", and an unparsable value leaves the ticks at 0. Either way
        // the time is DateTime.MinValue, so sending is allowed.
        string timerInTicks = UnityEngine.PlayerPrefs.GetString(key, "0");

        long receivedAtInTicks = 0;

        long.TryParse(timerInTicks, out receivedAtInTicks);

        DateTime fromDateTime = new DateTime(receivedAtInTicks); //fb hearts in ticks

        TimeSpan maxTime = new TimeSpan(24, 0, 0);    //once in 24 hour

        // Strictly more than 24 hours: exactly 24 hours after the last send is refused, and one
        // tick later is allowed.
        if (DateTime.UtcNow - fromDateTime > maxTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Raised by this class only with "NO_INTERNET", from the reachability checks above.
    /// </summary>
    public event Action<string> SendHeartsFailedEvent;
    public event Action<string> ShareScoreFailedEvent;

    /// <summary>
    /// Builds a new Uri on each access.
    /// </summary>
    System.Uri GetAppUriLink
    {
        get
        {
            return new Uri("https://fb.me/YOUR_APP_LINK_ID");
        }
    }


    System.Uri GetAppImageUriLink
    {
        get
        {
            return new Uri("http://cdn.example/games/lannodex/en-us/content/test/AppIcon_e.png");
        }
    }

    public const string APP_NAME = "Lannodex Bubble Story";
}
