/*
 * Lists friends who can currently receive a life, tracks which ones are ticked, and sends hearts
 * to that selection. Each intro rebuilds the selection and the items; each finished outro destroys
 * the items and drops the select-all listener, so nothing carries over between openings. Items
 * report ticks through HandleToggleEvent, and the select-all toggle drives every item, which then
 * reports back the same way. When the send request returns, the popup closes whether or not it
 * succeeded.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
    public class SendLivesPopup : BubbleShooter.ClosePopup {
        [SerializeField]
        private Transform m_sendLivesParent;

        [SerializeField]
        private SendLivesItem m_sendLivesItemPrefab;

        [SerializeField]
        private GridLayoutGroup m_sendLivesGrid;

        [SerializeField]
        private Transform m_noFriendsParent;

        [SerializeField]
        private Toggle m_selectAllToggle;

        [SerializeField]
        private Button m_sendLivesButton;

        [SerializeField]
        private AudioClip m_sendSfx;

        private List<SendLivesItem> createdItems;

        private List<string> m_facebookIds;

        private List<string> m_sendHeartsToFriendsList;

        protected override void OnIntroStart() {
            base.OnIntroStart();

            m_sendHeartsToFriendsList = new List<string>();

            createdItems = new List<SendLivesItem>();

            var friendList = FbService.instance.Friends;
            // If the friend list is non-empty but no friend passes CanSendLifeToFriend, the grid
            // stays empty while the send button stays enabled and the no-friends panel stays
            // hidden.
            if (friendList.Count > 0) {
                m_noFriendsParent.gameObject.SetActive(false);
                m_sendLivesButton.interactable = true;
                m_selectAllToggle.interactable = true;

                // Wired only when friends exist; OnOutroEnd removes it again.
                m_selectAllToggle.onValueChanged.AddListener(HandleSelectAllToggleEvent);

                foreach (var friend in friendList) {
                    if (FbService.instance.CanSendLifeToFriend(friend.Key))
                        CreateSendLifeItem(friend.Key, friend.Value);
                }
            } else {
                m_noFriendsParent.gameObject.SetActive(true);
                m_selectAllToggle.interactable = false;
                m_sendLivesButton.interactable = false;
            }
        }

        protected override void OnOutroEnd () {
            m_selectAllToggle.onValueChanged.RemoveAllListeners();
            for (int i = 0; i < createdItems.Count; i++) {
                Destroy(createdItems[i].gameObject);
            }

            base.OnOutroEnd();
        }

        /// <summary>
        /// ui event for button
        /// </summary>
        public void HandleSendLivesButtonClick() {
            // With no friend ticked, the click does nothing, not even the sound.
            if (m_sendHeartsToFriendsList.Count > 0) {
                AudioManager.instance.PlaySoundEffect(m_sendSfx);
                FbService.instance.SendHeartsToListOfFriends(m_sendHeartsToFriendsList, HandleHeartsSendToFriends);
            }
        }

        private void CreateSendLifeItem(string fbId, string fbName) {
            var sendLivesItem = Instantiate(m_sendLivesItemPrefab, m_sendLivesGrid.transform);
            sendLivesItem.transform.localScale = Vector3.one;
            sendLivesItem.transform.localPosition = Vector3.zero;
            sendLivesItem.ToggleEvent += HandleToggleEvent;
            sendLivesItem.UpdatePlayerInfo(fbId, fbName);
            createdItems.Add(sendLivesItem);
        }

        private void HandleToggleEvent(bool isActive, string fbId) {
            if (isActive) {
                m_sendHeartsToFriendsList.Add(fbId);
            } else {
                // Remove deletes only the first match, so an id added twice needs two unticks to
                // leave the list.
                m_sendHeartsToFriendsList.Remove(fbId);
            }
        }

        /// <summary>
        /// ui event
        /// </summary>
        /// <param name="isActive"></param>
        private void HandleSelectAllToggleEvent(bool isActive) {
            if (isActive) {
                for (int i = 0; i < createdItems.Count; i++) {
                    createdItems[i].ActivateItem();
                }
            } else {
                for (int i = 0; i < createdItems.Count; i++) {
                    createdItems[i].DisableItem();
                }
            }
        }

        private void HandleHeartsSendToFriends(IAppRequestResult result) {
            // Sent-heart notifications go out only when the request was neither cancelled nor
            // errored.
            if (!result.Cancelled && string.IsNullOrEmpty(result.Error)) {
                TransactionalManager.instance.SendHeartsSentNotifications(m_sendHeartsToFriendsList);
            }
            DispatchCloseEvent();
        }
    }
}
