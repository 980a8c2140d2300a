/*
 * Shows the mailbox. DisplayMail either shows the empty panel or fills a grid with MailItem rows,
 * reusing existing rows where it can. Each row's accept is forwarded as MailClicked with the mail
 * id, and RequestToSendLives raises SendLivesClicked. The intro resets the list of friend ids
 * already shown and tracks login for the send-all button; the outro unsubscribes, destroys every
 * grid child and empties the row list. DisplayProfilePic later fills in pictures for rows matching
 * a user id.
 */
using QuameVio.BubbleShooter;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class MailboxPopup : ClosePopup
    {
        public event Action<string> MailClicked;

        public event Action SendLivesClicked;

        [SerializeField]
        private Button m_sendAllButton;
        [SerializeField]
        private Transform m_noMessagesParent;
        [SerializeField]
        private Transform m_messagesParent;
        [SerializeField]
        private MailItem m_mailItemPrefab;
        [SerializeField]
        private GridLayoutGroup m_mailGrid;

        /// <summary>
        /// Rows in display order; each reused row at index i shows mails[i].
        /// </summary>
        private List<MailItem> m_mailItems;
        /// <summary>
        /// Friend ids that already got a row since the popup opened. No new row is created for an
        /// id in this list.
        /// </summary>
        private List<string> m_mailFromFriendIds;

        protected override void OnIntroStart()
        {
            // Reset on each opening, so ids from an earlier opening do not block new rows.
            m_mailFromFriendIds = new List<string>();
            // Enabled only when logged in. HandleLoginSuccess enables it if a login succeeds while
            // the popup is open.
            m_sendAllButton.interactable = FbService.instance.IsLoggedIn;
            FbService.instance.LoginSuccessEvent += HandleLoginSuccess;
            base.OnIntroStart();
        }

        protected override void OnOutroEnd()
        {
            FbService.instance.LoginSuccessEvent -= HandleLoginSuccess;
            // Rows are destroyed through the grid's children and the list is emptied, so the next
            // CreateMailItems starts with no rows.
            ClearAllMessages();
            if (m_mailItems != null)
            {
                m_mailItems.Clear();
            }
            base.OnOutroEnd();
        }

        /// <summary>
        /// Null or empty input shows the empty panel; anything else shows the message panel.
        /// </summary>
        public void DisplayMail(MailData[] mails)
        {
            if (mails == null || mails.Length <= 0)
            {
                DisplayNoMessages();
            }
            else
            {
                DisplayMessages(mails);
            }
        }

        public void RequestToSendLives()
        {
            if (SendLivesClicked != null)
            {
                SendLivesClicked();
            }
        }

        private void HandleLoginSuccess()
        {
            m_sendAllButton.interactable = true;
        }

        private void DisplayMessages(MailData[] mails)
        {
            m_noMessagesParent.gameObject.SetActive(false);
            m_messagesParent.gameObject.SetActive(true);

            if (mails == null || mails.Length <= 0)
            {
                LogIt.Error("MailboxPopup", "DisplayMessages needs mail to display");
                return;
            }

            CreateMailItems(mails);
        }

        /// <summary>
        /// Copies each field onto the row. friendName comes last because its setter builds the
        /// message from mailMessageType.
        /// </summary>
        private void Fill(MailData mailData, MailItem mailItem)
        {
            mailItem.mailId = mailData.mailId;
            mailItem.mailType = mailData.mailType;
            mailItem.profilePic = mailData.profilePic;
            mailItem.friendUserId = mailData.friendUserId;
            mailItem.mailMessageType = mailData.mailMessageType;
            mailItem.friendName = mailData.friendName;
        }

        private void CreateMailItems(MailData[] mails)
        {
            if (m_mailItems == null)
            {
                m_mailItems = new List<MailItem>();
            }

            // Existing rows are refilled in order first, then the row count is trimmed or grown to
            // match the number of mails.
            var numberOfDesiredMails = mails.Length;
            // refill existing items with the current mails, keeping the friends' loaded pictures
            var profilePics = new Dictionary<string, Sprite>();
            // Pictures are saved by friend id before refilling, since a row may now show another
            // friend's mail. If two rows share an id, the later row's picture wins.
            foreach (var mailItem in m_mailItems)
            {
                profilePics[mailItem.friendUserId] = mailItem.profilePic;
            }
            for (int i = 0; i < m_mailItems.Count && i < numberOfDesiredMails; i++)
            {
                Fill(mails[i], m_mailItems[i]);
                Sprite profilePic;
                // A saved picture replaces the one from the mail data; otherwise the mail data's
                // picture stays.
                if (profilePics.TryGetValue(mails[i].friendUserId, out profilePic))
                {
                    m_mailItems[i].profilePic = profilePic;
                }
                if (!m_mailFromFriendIds.Contains(mails[i].friendUserId))
                {
                    m_mailFromFriendIds.Add(mails[i].friendUserId);
                }
            }
            //too many items, clean up the extras
            if (m_mailItems.Count > numberOfDesiredMails)
            {
                // Removes rows from the end and unsubscribes each one before destroying it.
                var numberToDestroy = m_mailItems.Count - numberOfDesiredMails;
                for (int i = 0; i < numberToDestroy; i++)
                {
                    var itemToDestroy = m_mailItems[m_mailItems.Count - 1];
                    itemToDestroy.MailAccepted -= HandleMailAccepted;
                    m_mailItems.RemoveAt(m_mailItems.Count - 1);
                    Destroy(itemToDestroy.gameObject);
                }
            }
            // too few items, make more
            else if (m_mailItems.Count < numberOfDesiredMails)
            {
                var numberToCreate = numberOfDesiredMails - m_mailItems.Count;
                // Starts at the first index with no row: with 2 rows and 5 mails, it creates rows
                // for indices 2 to 4.
                for (int i = numberOfDesiredMails - numberToCreate; i < numberOfDesiredMails; i++)
                {
                    // A mail whose friend already has a row gets no new row, so the grid can hold
                    // fewer rows than mails. With no rows and 5 mails where mail 4 has the same
                    // friend as mail 0, only 4 rows are created.
                    if (!m_mailFromFriendIds.Contains(mails[i].friendUserId))
                    {
                        var instantiated = Instantiate(m_mailItemPrefab, m_mailGrid.transform);
                        instantiated.MailAccepted += HandleMailAccepted;
                        // Scale and local position are reset after the row is parented under the
                        // grid.
                        instantiated.transform.localScale = Vector3.one;
                        instantiated.transform.localPosition = Vector3.zero;
                        m_mailFromFriendIds.Add(mails[i].friendUserId);
                        m_mailItems.Add(instantiated);
                        // now add values
                        Fill(mails[i], instantiated);
                    }
                    //otherwise don't instantiate another item for this mail
                }
            }
        }

        /// <summary>
        /// Forwards the accepted mail id. If MailClicked has no listener, it logs an error instead.
        /// </summary>
        private void HandleMailAccepted(string mailId)
        {
            if (MailClicked == null)
            {
                LogIt.Error("MailboxPopup", "MailClicked does not have a listener");
                return;
            }
            MailClicked(mailId);
        }

        private void ClearAllMessages()
        {
            // Children are collected into a list first and destroyed in a second pass.
            var children = new List<Transform>();
            if (m_mailGrid != null)
            {
                foreach (Transform child in m_mailGrid.transform)
                {
                    children.Add(child);
                }
            }

            foreach (var child in children)
            {
                Destroy(child.gameObject);
            }

            children.Clear();
        }

        private void DisplayNoMessages()
        {
            m_noMessagesParent.gameObject.SetActive(true);
            m_messagesParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates one sprite from the texture at the first matching row and shares it with every
        /// row for that user. With no match, no sprite is made. Relies on m_mailItems, which
        /// CreateMailItems creates.
        /// </summary>
        internal void DisplayProfilePic(string fbUserId, Texture2D fbProfilePic)
        {
            Sprite profilePicSprite = null;

            for (int i = 0; i < m_mailItems.Count; i++)
            {
                if (m_mailItems[i].friendUserId == fbUserId)
                {
                    if (profilePicSprite == null)
                    {
                        var rect = new Rect(0, 0, fbProfilePic.width, fbProfilePic.height);
                        profilePicSprite = Sprite.Create(fbProfilePic, rect, rect.center);
                    }
                    m_mailItems[i].profilePic = profilePicSprite;
                }
            }
        }
    }

    /// <summary>
    /// Value type passed to DisplayMail; Fill copies each member onto a MailItem. friendUserId has
    /// an internal setter, unlike the other fields.
    /// </summary>
    public struct MailData
    {
        public string friendUserId { get; internal set; }
        public string mailType;
        public Sprite profilePic;
        public string mailId;
        public string friendName;
        public FbService.MessageType mailMessageType;
    }
}
