/*
 * Drives the mailbox popup from Facebook app requests. Opening the popup subscribes to its events,
 * fetches requests when the player is logged in and shows the popup. Incoming requests are
 * filtered and parsed into m_mailDatas. Clicking a message acts on it: a sent life adds a heart
 * and sends one back, and a life request sends one. The message is then deleted on Facebook and
 * the list redrawn. A login while enabled also fetches requests, and the send-lives button swaps
 * the mailbox for the send-lives popup.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using QuameVio.Frameworks.Localization;
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class MailboxModel : MonoBehaviour
	{
		[SerializeField]
		private PopupService m_popupService;

		[SerializeField]
		private HeartService m_heartService;

		[SerializeField]
		private AudioClip m_heartsSfx;

		private MailboxPopup m_currentMailboxPopup;

		private SendLivesPopup m_sendLivesPopup;

		/// <summary>
		/// The parsed mail currently shown. It is null until the first fetch result, rebuilt on
		/// each fetch and shortened as messages are handled.
		/// </summary>
		private List<MailData> m_mailDatas;

		public void ViewMail()
		{
			// Ignored while the OTHER input is locked.
			if (!InputLocker.IsLocked(InputLocker.Inputs.OTHER))
			{
				OpenMailboxPopup();
			}
		}

		private void OpenMailboxPopup()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				NetworkServiceErrorHandler.CallGenericNoInternetEvent(null);
				return;
			}
			m_currentMailboxPopup = m_popupService.GetPopup<MailboxPopup>("MailboxPopup");
			// Returns early if the popup is already shown or animating, so handlers and fetches
			// are not duplicated.
			if (m_currentMailboxPopup.isOn || m_currentMailboxPopup.isTransitioningIn || m_currentMailboxPopup.isTransitioningOut)
			{
				return;
			}
			// Removing each handler before adding it keeps exactly one subscription per handler
			// when the same popup is reused.
			m_currentMailboxPopup.CloseEvent -= CloseMailboxPopup;
			m_currentMailboxPopup.CloseEvent += CloseMailboxPopup;
			m_currentMailboxPopup.SendLivesClicked -= HandleSendLivesClicked;
			m_currentMailboxPopup.SendLivesClicked += HandleSendLivesClicked;
			m_currentMailboxPopup.MailClicked -= HandleMailClicked;
			m_currentMailboxPopup.MailClicked += HandleMailClicked;
			if (FB.IsLoggedIn)
			{
				FbService.instance.GetAppRequests(HandleReceivedAppRequests);
			}
			else
			{
				// Logged-out players see the popup with no mail.
				m_currentMailboxPopup.DisplayMail(null);
			}
			// Opens at once; HandleReceivedAppRequests fills the list when the fetch completes.
			m_popupService.OpenPopup(m_currentMailboxPopup);
			Sony.Analytics.DDNA_Basic_Event("collection_inboxOpened");
		}

		private void HandleMailClicked(string mailId)
		{
			for (int i = 0; i < m_mailDatas.Count; i++)
			{
				if (m_mailDatas[i].mailId == mailId)
				{
					if (m_mailDatas[i].mailMessageType == FbService.MessageType.SentLife)
					{
						// At full hearts the click does nothing: the break skips deletion, so the
						// message stays.
						if (m_heartService.heartsRemaining >= m_heartService.maxHearts)
						{
							break;
						}
						AudioManager.instance.PlaySoundEffect(m_heartsSfx);
						m_heartService.AddHeart();
						List<string> friendIds = new List<string>();
						friendIds.Add(m_mailDatas[i].friendUserId);
						// Accepting a life also sends one back to the sender.
						FbService.instance.SendHeartsToListOfFriends(friendIds, HandleHeartsSendToFriends);
						Sony.Analytics.DDNA_Lives_Event(LifeEffector.RECEIVED);
					}
					else if (m_mailDatas[i].mailMessageType == FbService.MessageType.RequestLife)
					{
						List<string> friendIds = new List<string>();
						friendIds.Add(m_mailDatas[i].friendUserId);
						FbService.instance.SendHeartsToListOfFriends(friendIds, HandleHeartsSendToFriends);
					}
					else
					{
						LogIt.Error("MailboxModel", "Mailtype not found for this message. Type :" + m_mailDatas[i].mailType);
					}
					// Runs for every message type, including unknown ones. The local entry is
					// removed without waiting for the delete result.
					FbService.instance.DeleteMessageId(mailId, HandleDeleteMessageCallback);
					m_mailDatas.RemoveAt(i);
					m_currentMailboxPopup.DisplayMail(m_mailDatas.ToArray());
					break;
				}
			}
		}

		private void HandleDeleteMessageCallback(IGraphResult result)
		{
			Debug.Log("HandleDeleteMessageCallback got result " + result.RawResult);
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("Error deleting message. Got error " + result.Error);
			}
		}

		private void CloseMailboxPopup()
		{
			m_currentMailboxPopup.CloseEvent -= CloseMailboxPopup;
			m_currentMailboxPopup.SendLivesClicked -= HandleSendLivesClicked;
			m_currentMailboxPopup.MailClicked -= HandleMailClicked;
			m_popupService.ClosePopup(m_currentMailboxPopup);
			Sony.Analytics.DDNA_Basic_Event("collection_inboxClosed");
		}

		private void HandleSendLivesClicked()
		{
			CloseMailboxPopup();
			m_sendLivesPopup = m_popupService.GetPopup<SendLivesPopup>("SendLivesPopup");
			// Unsubscribed again in HandleCloseSendLivesPopup.
			m_sendLivesPopup.CloseEvent += HandleCloseSendLivesPopup;
			m_popupService.OpenPopup(m_sendLivesPopup);
			Debug.Log("Player wants to send lives. Logged into facebook: " + FbService.instance.IsLoggedIn);
		}

		private void HandleCloseSendLivesPopup()
		{
			m_sendLivesPopup.CloseEvent -= HandleCloseSendLivesPopup;
			m_popupService.ClosePopup(m_sendLivesPopup);
		}

		private void HandleHeartsSendToFriends(IAppRequestResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				LogIt.Error("MailboxModel", "HandleHeartsSentToFriends got " + result.Error);
			}
		}

		private void HandleReceivedAppRequests(IGraphResult result)
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				LogIt.Error("MailboxModel", "HandleReceivedAppRequests received error " + result.Error);
				return;
			}
			Debug.LogWarning("Got app request result " + result.RawResult);
			// The Graph response keeps requests under "data", and each request's "from" holds the
			// sender's id and name.
			List<object> requests = result.ResultDictionary["data"] as List<object>;
			if (m_mailDatas == null)
			{
				m_mailDatas = new List<MailData>();
			}
			// Clears rather than appends, so repeated fetches from opening the popup and from
			// logging in replace the list.
			m_mailDatas.Clear();
			for (int i = 0; i < requests.Count; i++)
			{
				Dictionary<string, object> request = requests[i] as Dictionary<string, object>;
				Dictionary<string, object> sender = request["from"] as Dictionary<string, object>;
				// Requests from friends who cannot be sent a life are skipped and not shown.
				if (!FbService.instance.CanSendLifeToFriend(sender["id"] as string))
				{
					continue;
				}
				MailData item = default(MailData);
				item.friendName = sender["name"] as string;
				item.friendUserId = sender["id"] as string;
				item.mailId = request["id"] as string;
				item.mailType = request["message"] as string;
				string messageData;
				// Requests without a "data" string are skipped and left on the server.
				if (!Utilities.TryGetValue(request, "data", out messageData))
				{
					continue;
				}
				try
				{
					// "data" must name a MessageType. If it does not parse, the request is deleted
					// on Facebook and left out of the list.
					item.mailMessageType = (FbService.MessageType)Enum.Parse(typeof(FbService.MessageType), messageData);
				}
				catch
				{
					if (item.mailType == "Ask your friends for lives")
					{
						item.mailMessageType = FbService.MessageType.RequestLife;
					}
					else
					{
						item.mailMessageType = FbService.MessageType.SentLife;
					}
					FbService.instance.DeleteMessageId(item.mailId, null);
					continue;
				}
				// The picture arrives later through HandleGetProfilePictureCallback, which
				// forwards it only if a popup is current.
				FbService.instance.GetProfilePicture(sender["id"] as string, HandleGetProfilePictureCallback);
				Debug.LogWarning("Need to load Profile pics.");
				m_mailDatas.Add(item);
			}
			Debug.Log("Got " + m_mailDatas.Count + " mailDatas.");
			// Unity's object check is false if no popup was ever fetched or if it has been
			// destroyed.
			if (m_currentMailboxPopup)
			{
				m_currentMailboxPopup.DisplayMail(m_mailDatas.ToArray());
			}
		}

		private void HandleGetProfilePictureCallback(string fbUserId, Texture2D fbProfilePic)
		{
			if (m_currentMailboxPopup)
			{
				m_currentMailboxPopup.DisplayProfilePic(fbUserId, fbProfilePic);
			}
		}

		private void OnEnable()
		{
			FbService.instance.LoginSuccessEvent += HandleLoginSuccess;
		}

		private void OnDisable()
		{
			FbService.instance.LoginSuccessEvent -= HandleLoginSuccess;
		}

		private void HandleLoginSuccess()
		{
			// Queries app requests through the Graph API with the current access token and feeds
			// the result to the same handler as the popup fetch.
			string text = "https://graph.facebook.com/me/apprequests?access_token=" + AccessToken.CurrentAccessToken.TokenString;
			FB.API(text, HttpMethod.GET, HandleReceivedAppRequests);
		}
	}
}
