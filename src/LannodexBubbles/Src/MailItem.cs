/*
 * One mail row. It holds a mail's id, type, sender and picture, builds its message text from the
 * sender name and message type, and raises MailAccepted with its mail id when accepted.
 */
using QuameVio.Frameworks.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class MailItem : MonoBehaviour
    {
        public event Action<string> MailAccepted;

        [SerializeField]
        private Text m_messageText;
        [SerializeField]
        private Image m_profileImage;

        /// <summary>
        /// Setting the name rebuilds the message from the current mailMessageType, so the type must
        /// be set before the name. MailboxPopup.Fill sets the name last.
        /// </summary>
        public string friendName
        {
            get
            {
                return m_friendName;
            }

            set
            {
                m_friendName = value;
                UpdateMessage();
            }
        }
        public string mailId { get; internal set; }
        public string mailType { get; internal set; }

        public FbService.MessageType mailMessageType { get; internal set; }
        /// <summary>
        /// Reads and writes the image's sprite directly, so the item keeps no separate copy.
        /// </summary>
        public Sprite profilePic
        {
            get
            {
                return m_profileImage.sprite;
            }

            set
            {
                m_profileImage.sprite = value;
            }
        }
        public string friendUserId { get; internal set; }

        private string m_friendName;

        private const string youGotHeartFromLocalizationKey = "YouGotHeart_Text";
        private const string sendOneBackLocalizationKey = "SendHeart_Text";
        private const string gaveYouHeartLocalizationKey = "GaveHeart_Text";
        private const string askHeartLocalizationKey = "AskHeart_Text";

        /// <summary>
        /// Does nothing when nobody is subscribed.
        /// </summary>
        public void AcceptMail()
        {
            if ( MailAccepted != null)
            {
                MailAccepted(mailId);
            }
        }

        private void UpdateMessage()
        {
            var newMessage = string.Empty;
            // A life request gets the ask text. Any other message type gets the gave-you text
            // followed by the send-one-back text. The name is joined to the localized text with no
            // space, so any spacing must come from the localized string.
            if (mailMessageType == FbService.MessageType.RequestLife)
            {
                newMessage = m_friendName + Localization.GetText(askHeartLocalizationKey);
            }
            else
            {
                newMessage = m_friendName + Localization.GetText(gaveYouHeartLocalizationKey) + " " + Localization.GetText(sendOneBackLocalizationKey);
            }
            m_messageText.text = newMessage;
        }

    }
}
