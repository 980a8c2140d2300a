using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using QuameVio.Frameworks.Localization;

/// <summary>
/// Sends one push notification to one friend's device through Swrve's push API, then destroys its GameObject.
/// The friend is named by a Swrve id as the save keeps it: "&lt;platform&gt;:&lt;swrve user id&gt;" (e.g. "android:1234").
/// </summary>
public class SwrveTransactionalPush : MonoBehaviour
{
    private const string pushURL = "https://service.swrve.com/push";
    private const string androidPushKey = "YOUR_SWRVE_ANDROID_PUSH_KEY";
    private const string iosPushKey = "YOUR_SWRVE_IOS_PUSH_KEY";

    // Text ids of the messages, and the English text used when the texts have no such id.
    // {0} is the sender's first name; {1} the level number or the mivilin's name.
    private const string passedFriendTextId = "Push_PassedFriend";
    private const string passedFriendText = "{0} just passed you on level {1}! Can you catch up?";
    private const string sentHeartTextId = "Push_SentHeart";
    private const string sentHeartText = "{0} sent you a heart!";
    private const string newMivilinTextId = "Push_NewMivilin";
    private const string newMivilinText = "{0} just found {1}! Come and see who you can find.";

    public void SendPassedFriend(string swrveId, string senderFirstName, int levelNumber)
    {
        Send(swrveId, string.Format(GetText(passedFriendTextId, passedFriendText), senderFirstName, levelNumber));
    }

    public void SendSentHeart(string swrveId, string senderFirstName)
    {
        Send(swrveId, string.Format(GetText(sentHeartTextId, sentHeartText), senderFirstName));
    }

    public void SendNewMivilin(string swrveId, string senderFirstName, string mivilinLocKey)
    {
        Send(swrveId, string.Format(GetText(newMivilinTextId, newMivilinText), senderFirstName, Localization.GetText(mivilinLocKey)));
    }

    private static string GetText(string textId, string englishText)
    {
        return Localization.HasTextId(textId) ? Localization.GetText(textId) : englishText;
    }

    private void Send(string swrveId, string message)
    {
        int separator = string.IsNullOrEmpty(swrveId) ? -1 : swrveId.IndexOf(':');
        if (separator <= 0 || separator == swrveId.Length - 1)
        {
            LogIt.Warn("SwrveTransactionalPush", "Not a swrve id: " + swrveId);
            Destroy(gameObject);
            return;
        }

        string platform = swrveId.Substring(0, separator);
        string userId = swrveId.Substring(separator + 1);
        string pushKey = platform == "ios" ? iosPushKey : androidPushKey;
        StartCoroutine(SendCoroutine(pushKey, userId, message));
    }

    private IEnumerator SendCoroutine(string pushKey, string userId, string message)
    {
        string form = "push_key=" + WWW.EscapeURL(pushKey) + "&user=" + WWW.EscapeURL(userId) + "&message=" + WWW.EscapeURL(message);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded");

        WWW request = new WWW(pushURL, Encoding.UTF8.GetBytes(form), headers);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            LogIt.Warn("SwrveTransactionalPush", "Push to " + userId + " failed: " + request.error);
        }
        else
        {
            LogIt.Log("Push sent to " + userId + ": " + message);
        }

        request.Dispose();
        Destroy(gameObject);
    }
}
