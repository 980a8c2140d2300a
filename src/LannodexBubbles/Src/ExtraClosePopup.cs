/*
 * Lets several extra buttons close the popup through the same close handler it inherits from
 * ClosePopup.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class ExtraClosePopup : ClosePopup
	{
        [SerializeField]
        private Button[] m_closeButtons;

        /// <summary>
        /// Listeners are added before the base enable and removed after the base disable, so the
        /// two orders mirror each other. Every array element must be assigned.
        /// </summary>
        protected override void OnEnable()
        {
            for (var i = 0; i < m_closeButtons.Length; i++)
            {
                m_closeButtons[i].onClick.AddListener(OnCloseClicked);
            }

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            for (var i = 0; i < m_closeButtons.Length; i++)
            {
                m_closeButtons[i].onClick.RemoveListener(OnCloseClicked);
            }
        }
    }
}
