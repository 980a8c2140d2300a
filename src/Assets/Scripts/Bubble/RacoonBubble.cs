/*
 * When activated, the bubble schedules pops along four diagonal lines running upward. Two lines
 * run top-left, one from this cell and one from the cell to its left. Two run top-right, one from
 * this cell and one from the cell to its right. Each line reaches length steps out. Bubbles
 * farther along a line pop later, by 0.1 seconds per step, and then the base activation runs.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class RacoonBubble : BaseBubble
    {
        [SerializeField]
        private int length = 4;
        [SerializeField]
        private GameObject artPrefab;

        /// <summary>
        /// Only the getter is overridden, and it returns the stored mask field directly.
        /// </summary>
        public override BubbleColorMask bubbleColorMask
        {
            get
            {
                return m_bubbleColorMask;
            }
        }

        public override void Activate()
        {
            var delay = 0f;
            var delayPerBubble = 0.1f;

            // Steps run from 0 to length inclusive; with length 4 that is five steps, with delays
            // of 0, 0.1, 0.2, 0.3 and 0.4 seconds.
            for(var i = 0; i < (length + 1); i++)
            {
                var topLeftIndex = Board.GetNeighborIndex(col, row, HexDirection.topLeft, i);
                IBubble topLeft = board.GetCell(topLeftIndex);
                // Only live bubbles are scheduled, so a bubble already scheduled keeps its earlier
                // delay.
                if(topLeft != null && !topLeft.isPopped && !topLeft.isScheduledToPop && !topLeft.isDropped)
                {
                    topLeft.SchedulePop(delay + (i * delayPerBubble));
                }

                // This line starts one column left, so the top-left strip is two cells wide.
                var topLeftIndex1 = Board.GetNeighborIndex(col - 1, row, HexDirection.topLeft, i);
                IBubble topLeft1 = board.GetCell(topLeftIndex1);
                if(topLeft1 != null && !topLeft1.isPopped && !topLeft1.isScheduledToPop && !topLeft1.isDropped)
                {
                    topLeft1.SchedulePop(delay + (i * delayPerBubble));
                }

                var topRightIndex = Board.GetNeighborIndex(col, row, HexDirection.topRight, i);
                IBubble topRight = board.GetCell(topRightIndex);
                if(topRight != null && !topRight.isPopped && !topRight.isScheduledToPop && !topRight.isDropped)
                {
                    topRight.SchedulePop(delay + (i * delayPerBubble));
                }

                var topRightIndex1 = Board.GetNeighborIndex(col + 1, row, HexDirection.topRight, i);
                IBubble topRight1 = board.GetCell(topRightIndex1);
                if(topRight1 != null && !topRight1.isPopped && !topRight1.isScheduledToPop && !topRight1.isDropped)
                {
                    topRight1.SchedulePop(delay + (i * delayPerBubble));
                }
            }

            base.Activate();
        }

        public override void OnSpawn()
        {
            SetArt(artPrefab, artPlacement);
            base.OnSpawn();
        }
    }
}
