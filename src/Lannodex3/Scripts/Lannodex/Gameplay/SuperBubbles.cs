/*
 * Base class for super bubbles. It attaches its serialized art when spawned and gives subclasses
 * two helpers: one pops the cell at a board position after a delay, and one tells a MivilinBoard
 * that a super went off.
 */
using UnityEngine;
using System.Collections.Generic;


namespace QuameVio.Lannodex
{
    public class BaseSuperBubble : QuameVio.BubbleShooter.BaseBubble
    {
        [SerializeField]
        private GameObject m_artPrefab;

        /// <summary>
        /// The art is set before the base spawn logic runs.
        /// </summary>
        public override void OnSpawn()
        {
            SetArt(m_artPrefab, artPlacement);
            base.OnSpawn();
        }

        /// <summary>
        /// Only the last bubble in the cell's list is considered, and empty or missing cells do
        /// nothing. A poppable bubble not yet scheduled is set to pop after 0.5 + seconds, for
        /// example 1.25 when seconds is 0.75. A non-poppable PrimeExplodeBubble that has not popped
        /// yet is popped at once, ignoring the delay.
        /// </summary>
        protected void SchedulePopAt(int col, int row, float seconds)
        {
            List<QuameVio.BubbleShooter.IBubble> bubbles = board.GetCells(col, row);
            if (bubbles == null || bubbles.Count <= 0)
            {
                return;
            }

            QuameVio.BubbleShooter.IBubble bubbleOnTop = bubbles[bubbles.Count - 1];
            if (bubbleOnTop != null)
            {
                PrimeExplodeBubble primeExplodeBubble = bubbleOnTop as PrimeExplodeBubble;
                if (bubbleOnTop.isPoppable)
                {
                    if (!bubbleOnTop.isScheduledToPop)
                    {
                        bubbleOnTop.SchedulePop(0.5f + seconds, false);
                    }
                }
                else if (primeExplodeBubble != null && !primeExplodeBubble.isPopped)
                {
                    primeExplodeBubble.Pop();
                }
            }
        }

        /// <summary>
        /// LannodexBubbleShooter binds this board's SuperActivated event to
        /// SuperManager.PlaySuperAnim. Without a MivilinBoard the call is logged and dropped.
        /// </summary>
        protected void AnnounceSuperActivated()
        {
            MivilinBoard sBoard = board as MivilinBoard;
            if (sBoard == null)
            {
                Debug.LogError("Missing a MivilinBoard. BombBubble cannot announce that a super has been activated.");
                return;
            }
            sBoard.AnnounceSuperActivated(this);
        }
    }
}
