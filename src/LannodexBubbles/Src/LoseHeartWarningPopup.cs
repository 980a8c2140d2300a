/*
 * Adds a go-back button to the confirm/cancel popup that closes it through the inherited close
 * handler.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class LoseHeartWarningPopup :  ConfirmCancelPopup
	{
        public Button m_goBackButton;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_goBackButton.onClick.AddListener(OnCloseClicked);
        }

        protected override void OnDisable()
        {

            // The listener is removed before the base disable, which reverses the order used in
            // OnEnable.
            m_goBackButton.onClick.RemoveListener(OnCloseClicked);
            base.OnDisable();
        }

    }
}
