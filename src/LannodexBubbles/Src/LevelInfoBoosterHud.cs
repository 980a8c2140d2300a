/*
 * Drives four booster buttons. It copies inventory counts and lock states from the player data
 * onto the buttons, exposes each button's on state as a property, and turns button taps into
 * events. A tap never toggles a booster here; a listener of the matching event decides what
 * happens. RememberToggles and ConsumeRememberedToggles save the on states and later restore them.
 * UpdateInventoryCount does nothing until playerData is assigned.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class LevelInfoBoosterHud : MonoBehaviour
    {
        [SerializeField]
        private BoosterDatabase m_boosterDatabase;

        public event Action AimlineToggleRequested;
         public event Action QueueExtendToggleRequested;
        public event Action SuperFillToggleRequested;
        public event Action MoreBubblesRequested;

        [SerializeField]
        private BoosterButton m_aimlineButton;
        [SerializeField]
        private BoosterButton m_queueExtendButton;
        [SerializeField]
        private BoosterButton m_superFillButton;
        [SerializeField]
        private BoosterButton m_moreBubblesButton;

        /// <summary>
        /// Snapshot of which boosters were on. RememberToggles fills it and
        /// ConsumeRememberedToggles clears it.
        /// </summary>
        private bool m_rememberSuperFill;
        private bool m_rememberQueueExtend;
        private bool m_rememberAimline;
        private bool m_rememberMoreBubbles;

        internal void UpdateInventoryCount()
        {
            // Without player data, the buttons keep their current counts and lock states.
            if (playerData == null)
            {
                return;
            }

            aimlineInvCount = playerData.boosterInventory.GetQuantity(BoosterType.Aimline);
            moreBubblesInvCount = playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles);
            queueExtendInvCount = playerData.boosterInventory.GetQuantity(BoosterType.QueueExtend);
            superFillInvCount = playerData.boosterInventory.GetQuantity(BoosterType.SuperFill);

            // Lock checks use the level after the highest one completed: a
            // highestLevelCompletedIndex of 4 checks level 5.
            var level = playerData.highestLevelCompletedIndex + 1;

            // Each lock state comes from the booster database for that level. Quantities are
            // written above regardless of lock.
            var aimlineLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.Aimline, level);
            m_aimlineButton.isLocked = aimlineLocked;
            var moreBubblesIsLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.MoreBubbles, level);
        
            m_moreBubblesButton.isLocked = moreBubblesIsLocked;
            var queueExtendIsLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.QueueExtend, level);
         
            m_queueExtendButton.isLocked = queueExtendIsLocked;

            var superFillIsLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.SuperFill, level);
       
            m_superFillButton.isLocked = superFillIsLocked;
        }

        /// <summary>
        /// Copies the four current on states. Calling it again overwrites the previous snapshot.
        /// </summary>
        public void RememberToggles()
        {
            m_rememberAimline = aimlineIsOn;
            m_rememberMoreBubbles = moreBubblesIsOn;
            m_rememberQueueExtend = queueExtenderIsOn;
            m_rememberSuperFill = superFillIsOn;
        }

        /// <summary>
        /// Only ever turns boosters on; a booster remembered as off keeps its current state. Each
        /// flag is cleared as it is used, so a second call without a new snapshot changes nothing.
        /// </summary>
        public void ConsumeRememberedToggles()
        {
            if (m_rememberAimline)
            {
                m_rememberAimline = false;
                aimlineIsOn = true;
            }
            if (m_rememberMoreBubbles)
            {
                m_rememberMoreBubbles = false;
                moreBubblesIsOn = true;
            }
            if (m_rememberQueueExtend)
            {
                m_rememberQueueExtend = false;
                queueExtenderIsOn = true;
            }
            if (m_rememberSuperFill)
            {
                m_rememberSuperFill = false;
                superFillIsOn = true;
            }
        }

        /// <summary>
        /// Each on-state property reads and writes the button's isBoosterActive directly, so the
        /// button is the only store of this state.
        /// </summary>
        public bool superFillIsOn
        {
            get
            {
                return m_superFillButton.isBoosterActive;
            }
            set
            {
                m_superFillButton.isBoosterActive = value;
            }
        }
        public bool queueExtenderIsOn
        {
            get
            {
                return m_queueExtendButton.isBoosterActive;
            }
            set
            {
                m_queueExtendButton.isBoosterActive = value;
            }
        }
        public bool aimlineIsOn
        {
            get
            {
                return m_aimlineButton.isBoosterActive;
            }
            set
            {
                m_aimlineButton.isBoosterActive = value;
            }
        }
        public bool moreBubblesIsOn
        {
            get
            {
                return m_moreBubblesButton.isBoosterActive;
            }
            set
            {
                m_moreBubblesButton.isBoosterActive = value;
            }
        }

        /// <summary>
        /// The inventory count properties likewise forward to the button's quantity.
        /// </summary>
        public int aimlineInvCount
        {
            get
            {
                return m_aimlineButton.quantity;
            }
            set
            {
                m_aimlineButton.quantity = value;
            }
        }

        public int queueExtendInvCount
        {
            get
            {
                return m_queueExtendButton.quantity;
            }
            set
            {
                m_queueExtendButton.quantity = value;
            }
        }

        public int superFillInvCount
        {
            get
            {
                return m_superFillButton.quantity;
            }
            set
            {
                m_superFillButton.quantity = value;
            }
        }
        public int moreBubblesInvCount
        {
            get
            {
                return m_moreBubblesButton.quantity;
            }
            set
            {
                m_moreBubblesButton.quantity = value;
            }
        }

        /// <summary>
        /// Set by the owner. UpdateInventoryCount returns early while it is null.
        /// </summary>
        public LannodexPlayerData playerData { get; set; }

        /// <summary>
        /// The EnforceActive methods only delegate to the matching button.
        /// </summary>
        public void EnforceActiveAimline()
        {
            m_aimlineButton.EnforceActive();
        }

        public void EnforceActiveQueueExtend()
        {
            m_queueExtendButton.EnforceActive();
        }

        public void EnforceActiveSuperFill()
        {
            m_superFillButton.EnforceActive();
        }

        public void EnforceActiveMoreBubbles()
        {
            m_moreBubblesButton.EnforceActive();
        }

        /// <summary>
        /// Handlers are added on enable and removed on disable, so taps are forwarded only while
        /// the HUD is active.
        /// </summary>
        private void OnEnable()
        {
            m_aimlineButton.Clicked += HandleAimlineTapped;
            m_queueExtendButton.Clicked += HandleQueueExtendTapped;
            m_superFillButton.Clicked += HandleSuperFillTapped;
            m_moreBubblesButton.Clicked += HandleMoreBubblesTapped;
        }

        private void OnDisable()
        {
            m_aimlineButton.Clicked -= HandleAimlineTapped;
            m_queueExtendButton.Clicked -= HandleQueueExtendTapped;
            m_superFillButton.Clicked -= HandleSuperFillTapped;
            m_moreBubblesButton.Clicked -= HandleMoreBubblesTapped;
        }


        /// <summary>
        /// Raises the matching event only if something listens; with no listener the tap is
        /// ignored. The other three tap handlers follow the same pattern.
        /// </summary>
        private void HandleAimlineTapped()
        {
            if(AimlineToggleRequested != null)
            {
                AimlineToggleRequested();
            }
        }

        private void HandleQueueExtendTapped()
        {
            if (QueueExtendToggleRequested != null)
            {
                QueueExtendToggleRequested();
            }
        }

        private void HandleSuperFillTapped()
        {
            if (SuperFillToggleRequested != null)
            {
                SuperFillToggleRequested();
            }
        }

        private void HandleMoreBubblesTapped()
        {
            if(MoreBubblesRequested != null)
            {
                MoreBubblesRequested();
            }
        }
	}
}
