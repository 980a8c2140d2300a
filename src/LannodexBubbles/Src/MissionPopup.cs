/*
 * Close popup with a play button that raises PlayEvent while the popup is enabled.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
   public class  MissionPopup : ClosePopup
    {
        [SerializeField]
        private Button m_playButton;

        public event System.Action PlayEvent;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_playButton.onClick.AddListener(RequestPlayEvent);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The listener is removed on disable, so a disabled popup does not raise PlayEvent.
            m_playButton.onClick.RemoveListener(RequestPlayEvent);
        }

        /// <summary>
        /// Virtual, so subclasses can replace what play does. Without a subscriber, pressing play
        /// does nothing.
        /// </summary>
        protected virtual void RequestPlayEvent()
        {
            if(PlayEvent != null)
            {
                PlayEvent();
            }
        }
    }
}
