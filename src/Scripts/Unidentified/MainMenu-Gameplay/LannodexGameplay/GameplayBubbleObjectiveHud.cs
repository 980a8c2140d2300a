/*
 * Setup counts the coloured bubbles on the board and hides the HUD on collection levels, though it
 * still counts there. AddBubble and RemoveBubble then move the count by one each time.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex {
    /// <summary>On levels won by clearing the board, the number of coloured bubbles left on it.</summary>
    public class GameplayBubbleObjectiveHud : MonoBehaviour {
        [SerializeField] private SingleBubbleObjectiveHud m_objective;

        public void Setup(BubbleShooter.BubbleShooter bubbleShooter) {
            ICollectionBubbleShooter collectionShooter = bubbleShooter as ICollectionBubbleShooter;
            // A shooter that is not an ICollectionBubbleShooter is treated as a clear-the-board
            // level.
            bool clearTheBoard = collectionShooter == null || !collectionShooter.isCollectionLevel;
            gameObject.SetActive(clearTheBoard);

            int coloredBubbles = 0;
            foreach (IBubble bubble in bubbleShooter.board.cells) {
                if (IsCounted(bubble)) {
                    coloredBubbles++;
                }
            }
            m_objective.quantityLeft = coloredBubbles;
        }

        public void AddBubble(IBubble bubble) {
            if (IsCounted(bubble)) {
                m_objective.quantityLeft++;
            }
        }

        public void RemoveBubble(IBubble bubble) {
            if (IsCounted(bubble)) {
                m_objective.quantityLeft--;
            }
        }

        private static bool IsCounted(IBubble bubble) {
            // Null entries are skipped, and only the plain coloured type counts, not items or
            // special bubbles.
            return bubble != null && bubble.bubbleType == (int)ObjectTypes.Bubble;
        }
    }
}
