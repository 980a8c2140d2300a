/*
 * Sends push notifications to the player's friends for three events: passing a friend's level,
 * sending hearts, and unlocking a mivilin. Each public method passes its rule gate, then stores
 * the request in the shared fields message, friendFbIds and mivilinLocKey. If the friendsData
 * cache has records, it replays them through HandlePlayerLoadedById. Otherwise, when logged in, it
 * loads every friend's player record with dynamoDB.LoadPlayerById, and the callbacks fill the
 * cache. HandlePlayerLoadedById picks the push by message and creates one persistent
 * SwrveTransactionalPush per push id in a record.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using QuameVio.Lannodex;

public class TransactionalManager : MonoBehaviour
{
    [SerializeField]
    private LannodexSaveService saveService;
    [SerializeField]
    private LannodexDynamoDB dynamoDB;

    /// <summary>
    /// Assigned in Awake, so it is null until this component has awoken.
    /// </summary>
    public static TransactionalManager instance;
    /// <summary>
    /// True only while a fetch callback runs; it tells HandlePlayerLoadedById to cache the record.
    /// Replays from the cache keep it false so records aren't added twice.
    /// </summary>
    private bool isFetchingFriends;
    /// <summary>
    /// Selects the branch in HandlePlayerLoadedById: "passed", "heart" or "mivilin"; any other
    /// value sends nothing.
    /// </summary>
    private string message;
    private string mivilinLocKey;
    private List<string> friendFbIds;
    /// <summary>
    /// Filled only by fetch callbacks, including the record loaded for the player's own UserID.
    /// Once non-empty, every later request replays it instead of fetching.
    /// </summary>
    private List<LannodexPlayerData> friendsData = new List<LannodexPlayerData>();

    private void Awake()
    {
        instance = this;
    }

    //once loaded start checking if we are passed any new friends
    public void CheckIfPassedFriends()
    {
        if(!GameConstants.NotificationRules.allowPassedFriend)
        {
            return;
        }

        message = "passed";
        isFetchingFriends = false;
        // Replays pass success=true and false flags; HandlePlayerLoadedById never reads those
        // three flags, only the record.
        if (friendsData.Count > 0)
        {
            for (int i = 0; i < friendsData.Count; i++)
            {
                HandlePlayerLoadedById(true, false, false, friendsData[i]);
            }
        }
        else if(FbService.instance.IsLoggedIn)
        {
            LoadAllFriendsFromDynamo();
        }
    }

    public void SendHeartsSentNotifications(List<string> friendIds)
    {
        if(!GameConstants.NotificationRules.allowSendHearts)
        {
            return;
        }

        if(friendIds.Count == 0)
        {
            return;
        }

        message = "heart";
        isFetchingFriends = false;
        // Keeps the caller's list reference; the heart branch checks each record's facebookId
        // against it.
        friendFbIds = friendIds;
        if (friendsData.Count > 0)
        {
            for (int i = 0; i < friendsData.Count; i++)
            {
                HandlePlayerLoadedById(true, false, false, friendsData[i]);
            }
        }
        else if(FbService.instance.IsLoggedIn)
        {
            LoadAllFriendsFromDynamo();
        }
    }

    public void SendUnlockedMivilinNotification(string mivilinLocKey)
    {
        if(!GameConstants.NotificationRules.allowUnlockedMivilin)
        {
            return;
        }

        if (string.IsNullOrEmpty(mivilinLocKey))
        {
            return;
        }

        this.mivilinLocKey = mivilinLocKey;
        message = "mivilin";
        isFetchingFriends = false;
        if (friendsData.Count > 0)
        {
            for (int i = 0; i < friendsData.Count; i++)
            {
                HandlePlayerLoadedById(true, false, false, friendsData[i]);
            }
        }
        else if(FbService.instance.IsLoggedIn)
        {
            LoadAllFriendsFromDynamo();
        }
    }

    private void LoadAllFriendsFromDynamo()
    {
        // Nothing is fetched until the friends list has been retrieved, so the request is dropped
        // and the cache stays empty.
        if (FbService.instance.DidGetFriendsRun)
        {
            isFetchingFriends = true;
            // Copies the request into locals so each async response restores its own request, even
            // if a later call has overwritten the shared fields by then.
            string fetchMessage = message;
            List<string> fetchFbIds = friendFbIds;
            string fetchLocKey = mivilinLocKey;

            void OnFetchedPlayerLoaded(bool success, bool notFound, bool isCorrupt, LannodexPlayerData friendData)
            {
                message = fetchMessage;
                friendFbIds = fetchFbIds;
                mivilinLocKey = fetchLocKey;
                // Raising the flag only around the call makes this record cached; lowering it
                // afterwards keeps later replays from caching again.
                isFetchingFriends = true;
                HandlePlayerLoadedById(success, notFound, isCorrupt, friendData);
                isFetchingFriends = false;
            }

            // One load per friend key plus one for the player's own UserID; each response goes
            // through OnFetchedPlayerLoaded on its own.
            foreach (KeyValuePair<string, string> kvp in FbService.instance.Friends)
            {
                dynamoDB.LoadPlayerById(OnFetchedPlayerLoaded, kvp.Key, true);
            }

            dynamoDB.LoadPlayerById(OnFetchedPlayerLoaded, FbService.instance.UserID, true);
        }
    }

    /// <summary>
    /// Returns the text before the first space, e.g. "first last" gives "first"; a name with no
    /// space is returned whole.
    /// </summary>
    private static string GetSenderFirstName()
    {
        string userName = FbService.instance.UserName;
        int spaceIndex = userName.IndexOf(" ");
        return spaceIndex < 0 ? userName : userName.Substring(0, spaceIndex);
    }

    private void HandlePlayerLoadedById(bool success, bool notFound, bool isCorrupt, LannodexPlayerData friendData)
    {
        if(friendData == null)
        {
            return;
        }

        // Records without push ids are neither cached nor notified.
        if (friendData.swrveIds == null)
        {
            return;
        }

        if (isFetchingFriends)
        {
            friendsData.Add(friendData);
        }

        if (message.Equals("passed"))
        {
            // Targets a friend exactly one level index behind: friend at 4 and player at 5
            // matches, and the push carries 5 + 1 = 6.
            if(friendData.highestLevelCompletedIndex == saveService.playerData.highestLevelCompletedIndex - 1 && friendData.swrveIds != null)
            {
                for (int i = 0; i < friendData.swrveIds.Count; i++)
                {
                    // Each push gets its own GameObject kept across scene loads by
                    // DontDestroyOnLoad.
                    GameObject go = new GameObject();
                    DontDestroyOnLoad(go);
                    SwrveTransactionalPush push = go.AddComponent<SwrveTransactionalPush>();
                    push.SendPassedFriend(friendData.swrveIds[i], GetSenderFirstName(),
                    saveService.playerData.highestLevelCompletedIndex + 1);
                }
            }
        }
        else if (message.Equals("heart"))
        {
            // Only friends whose facebookId appears in the list given to
            // SendHeartsSentNotifications get this push.
            if (friendFbIds.Contains(friendData.facebookId))
            {
                for (int i = 0; i < friendData.swrveIds.Count; i++)
                {
                    GameObject go = new GameObject();
                    DontDestroyOnLoad(go);
                    SwrveTransactionalPush push = go.AddComponent<SwrveTransactionalPush>();
                    push.SendSentHeart(friendData.swrveIds[i], GetSenderFirstName());
                }
            }
        }
        else if (message.Equals("mivilin"))
        {
             // No filter: every record with push ids gets the unlock push with the stored
             // mivilinLocKey.
             for (int i = 0; i < friendData.swrveIds.Count; i++)
             {
                GameObject go = new GameObject();
                DontDestroyOnLoad(go);
                SwrveTransactionalPush push = go.AddComponent<SwrveTransactionalPush>();
                push.SendNewMivilin(friendData.swrveIds[i], GetSenderFirstName(), mivilinLocKey);
            }
        }
 
    }
}
