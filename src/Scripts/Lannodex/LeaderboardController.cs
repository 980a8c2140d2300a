/*
 * Runs the leaderboard scene, which shows the local player's collection progress and, when signed
 * into Facebook, one house stack per friend. The local stack is filled from saved player data;
 * friend stacks are created or trimmed to match the friends list, then filled in one by one as
 * each friend's player data arrives through asynchronous callbacks. A stack whose facebookId is
 * empty counts as unclaimed, and each callback claims the first such stack. While the controller
 * is enabled, friends-list updates redraw the friend section, and when not signed in a connect
 * prompt is shown instead.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
    /// <summary>
    /// Defines the behavior and logic for the Leaderboard Scene.
    /// </summary>
    public class LeaderboardController : MonoBehaviour {

        [SerializeField]
        private HouseStack m_houseStack;

        [SerializeField]
        private LannodexSaveService m_saveService;

        [SerializeField]
        private Transform m_connectToFacebookParent;

        [SerializeField]
        private Transform m_blockedParent;

        [SerializeField]
        private HouseStack m_houseStackPrefab;

        [SerializeField]
        private GridLayoutGroup m_houseStacksParent;

        [SerializeField]
        private LannodexDynamoDB m_dynamoDb;

        [SerializeField]
        private MivilinDatabase m_mivilinDatabase;

        /// <summary>
        /// If more stacks are needed to display, new cannot be instatiated in Update,
        /// but it is useless to wait until HandleNewPlayerDataReceived to create if not
        /// needed earlier. 
        /// </summary>
        private List<HouseStack> m_houseStacks;

        /// <summary>
        /// Scene to display the local player's mivilin collection.
        /// </summary>
        /// <remarks>Serialized for testing purposes in LannodexInitializeExample. Does not change
        /// </remarks>
        [SerializeField]
        private string collectionSceneName= "Collection";



        /// <summary>
        /// The local stack does not depend on Facebook, so it is filled first; the friend section
        /// then shows either friends or the sign-in prompt.
        /// </summary>
        private void Start() {
            DisplayLocalPlayerHouseStack();
            DisplayFacebookFriendHouseStacks();

            Sony.SonyGames.FireInAppMessageTrigger("iam.screen.leaderboardOpened");
        }

        /// <summary>
        /// Handles a request to sign into Facebook. 
        /// </summary>
        /// <remarks>Called by the FacebookLoginButton GameObject.</remarks>
        public void HandleFacebookConnection() {
            // Nothing is drawn here; the result comes back through FriendsListUpdated, which
            // OnEnable routes to DisplayFacebookFriendHouseStacks.
            FbService.instance.UpdateFriendsList();
        }

        private void OnEnable() {
            // OnEnable runs before Start, so a list update that arrives early still redraws the
            // friend stacks.
            FbService.instance.FriendsListUpdated += DisplayFacebookFriendHouseStacks;
        }

        private void OnDisable() {
            FbService.instance.FriendsListUpdated -= DisplayFacebookFriendHouseStacks;
        }



        private void DisplayFacebookFriendHouseStacks() {
            Debug.LogWarning("Friend House Stacks not supported yet.");
            if(Facebook.Unity.FB.IsLoggedIn == true) {
                DisplayFriendsHouseStacks();
            }
            else {
                DisplaySignIntoFbForSocial();
            }
        }

        private void DisplayFriendsHouseStacks() {
            m_blockedParent.gameObject.SetActive(true);
            m_connectToFacebookParent.gameObject.SetActive(false);

 			// The stacks must exist and be reset before any request goes out, because each data
 			// callback looks for an unclaimed stack to fill.
 			CreateHouseStacksFor(FbService.instance.Friends);
			GetPlayerDataFor(FbService.instance.Friends);
        }

        private void GetPlayerDataFor(Dictionary<string, string> friends) {

            foreach (string id in friends.Keys) {
                Debug.Log("Attempting to get player data for userId " + id + " with name " + friends[id]);
                // Sends one request per friend id; the replies arrive separately and may come back
                // in any order.
                m_dynamoDb.LoadPlayerById(HandlePlayerDataCallback, id, true);
            }
        }

        /// <summary>
        /// The flags are checked in priority order, so success wins even if another flag is set;
        /// only a success updates a stack.
        /// </summary>
        private void HandlePlayerDataCallback(bool success, bool notFound, bool invalid, LannodexPlayerData friendData) {
            if(success) {
                Debug.Log("Success!");
                UpdateHouseStack(friendData);
            }
            else if(notFound) {
                LogIt.Error(nameof(LeaderboardController), "Could not find friendData");
            }
            else if(invalid) {
                LogIt.Error(nameof(LeaderboardController), "Received invalid friendData");
            }
            else {
                LogIt.Error(nameof(LeaderboardController), "Failed to get friendData");
            }
        }

        /// <summary>
        /// Because replies can arrive in any order, the first unclaimed stack may show a different
        /// friend than CreateHouseStacksFor named it after, so the name is rewritten from the
        /// friend's id. Example: highestLevelCompletedIndex 4 gives levelIndex 5; if 3 NPCs are
        /// counted and the database holds 12, the bar value is 3 / 12 = 0.25.
        /// </summary>
        private void UpdateHouseStack(LannodexPlayerData friendData) {
            for(int i = 0; i < m_houseStacks.Count; i++) {
                if(string.IsNullOrEmpty(m_houseStacks[i].facebookId)) {
                    m_houseStacks[i].facebookId = friendData.facebookId;
                    int levelIndex = friendData.highestLevelCompletedIndex + 1;
                    int collectedNpcCountFriend = m_mivilinDatabase.GetCollectedNpcCount(levelIndex);
                    int totalNpcs = m_mivilinDatabase.Count;
                    m_houseStacks[i].collectionValue = (float)collectedNpcCountFriend / (float)totalNpcs;
                    m_houseStacks[i].count = collectedNpcCountFriend;
                    m_houseStacks[i].playerName = FbService.instance.Friends[friendData.facebookId];
                    return;
                }
            }
            LogIt.Error(nameof(LeaderboardController), "Cannot find house stack for friend data.");
        }

        /// <summary>
        /// Reuses existing stacks. With 5 stacks and 3 friends, the last 2 are removed from the
        /// list and destroyed; with 2 stacks and 3 friends, one new stack is instantiated.
        /// </summary>
        private void CreateHouseStacksFor(Dictionary<string, string> friends) {
            if(friends == null) {
                LogIt.Error(nameof(LeaderboardController), "Cannot CreateHouseStacksFor null");
                return;
            }

            if(m_houseStacks == null) {
                m_houseStacks = new List<HouseStack>();
            }

            //We need to remove stacks that are too many
            if(friends.Count < m_houseStacks.Count) {
                int overflowStacksCount = m_houseStacks.Count - friends.Count;
                for(int i = 0; i < overflowStacksCount; i++) {
                    HouseStack houseStackToDelete = m_houseStacks[m_houseStacks.Count - 1];
                    m_houseStacks.RemoveAt(m_houseStacks.Count - 1);
                    Destroy(houseStackToDelete.gameObject);
                }
            }
            //We need to create some stacks
            else if(friends.Count > m_houseStacks.Count) {
                int numStacksMissing = friends.Count - m_houseStacks.Count;
                for(int i = 0; i < numStacksMissing; i++) {
                    // New stacks get unit scale and z = 0 after being parented under the grid, and
                    // they start with zero progress until their friend's data arrives.
                    var newHouseStack = Instantiate(m_houseStackPrefab, m_houseStacksParent.transform);
                    newHouseStack.transform.localScale = Vector3.one;
                    var position = newHouseStack.transform.localPosition;
                    position.z = 0.0f;
                    newHouseStack.transform.localPosition = position;
                    newHouseStack.count = 0;
                    newHouseStack.collectionValue = 0f;
                    m_houseStacks.Add(newHouseStack);
                }
            }

            // By now the list is exactly friends.Count long, so the index stays in range; names
            // follow the dictionary's enumeration order.
            int index = 0;
            foreach(var kvp in friends) {
                var stack = m_houseStacks[index++];
                stack.playerName = kvp.Value;
                //Assigning the null prevents the unwanted behavior of us updating the wrong stack in the 
                //HandlePlayerDataCallback
                stack.facebookId = null;
            }

        }

        /// <summary>
        /// The reverse of DisplayFriendsHouseStacks: hides the friends area and shows the connect
        /// prompt.
        /// </summary>
        private void DisplaySignIntoFbForSocial() {
            m_blockedParent.gameObject.SetActive(false);
            m_connectToFacebookParent.gameObject.SetActive(true);
        }

        private void DisplayLocalPlayerHouseStack() {
            m_houseStack.playerName = "You";
            // Uses the same formula as UpdateHouseStack, based on the saved player's highest
            // completed level plus one.
            int levelIndex = m_saveService.playerData.highestLevelCompletedIndex + 1;
            int collectedNpcCount = m_mivilinDatabase.GetCollectedNpcCount(levelIndex);
            m_houseStack.count = collectedNpcCount;
            m_houseStack.collectionValue = (float)collectedNpcCount / (float)m_mivilinDatabase.Count;
        }

        public void GoToCollection() {
            BubbleShooter.LoadingScreen.LoadLevel(collectionSceneName);

            Sony.Analytics.DDNA_Basic_Event("leaderboards_collection");
        }

        public void SendGiftsToFriends() {
            // HandleAppRequestCallback records a lives-sent analytics event and logs the raw
            // result once the request finishes.
            FbService.instance.SendHeartsToAllFriends(HandleAppRequestCallback);
        }

        private void HandleAppRequestCallback(Facebook.Unity.IAppRequestResult result) {
            Sony.Analytics.DDNA_Lives_Event(LifeEffector.SENT);
            Debug.Log("HandleAPpRequestCallback " + result.RawResult);
        }

        private void SendGiftsCallback(Facebook.Unity.IAppRequestResult result) {
            Debug.Log("SendGiftsCallback " + result.RawResult);

            Sony.Analytics.DDNA_Basic_Event("leaderboards_sentGifts");
        }

        /// <summary>
        /// Collects the friends' ids in the dictionary's enumeration order.
        /// </summary>
        private string[] GetFriendIds() {
            string[] friendIds = new string[FbService.instance.Friends.Count];
            int index = 0;
            foreach(KeyValuePair<string, string> kvp in FbService.instance.Friends) {
                friendIds[index++] = kvp.Key;
            }
            return friendIds;
        }

    }

}
