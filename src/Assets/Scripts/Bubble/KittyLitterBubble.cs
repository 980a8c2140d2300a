/*
 * The bubble spawns colorless and takes the color of the first single-colored neighbor to pop,
 * playing a pop effect and a sound when it does. On each throw, it counts the live bubbles on the
 * board into static fields shared by all instances. It will not transform while the live count
 * still equals that count. Once it is revealed, it keeps its color until it spawns again.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class KittyLitterBubble : ColoredBubble, IHandleBubblePop, IHandleBubbleThrown
    {
        public ParticleEffectPoolable transformPaticleEffectPrefab;
        public AudioClip transformSfx;
        /// <summary>
        /// This is the live bubble count taken when a bubble is thrown; it stays null until the
        /// first throw.
        /// </summary>
        static int? bubbleCountAtTurnStart;
        static int turnCounter;
        static int lastBubbleCountUpdate; // real turn number

        /// <summary>
        /// This is a reused buffer of six slots that the board fills with neighbor positions, so no
        /// array is allocated per pop.
        /// </summary>
        GridPosition[] neighborIndices = new GridPosition[] { new GridPosition(), new GridPosition(),
            new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition() };

        public bool isRevealed {get; private set;}

        public virtual void OnBubblePopped(IBubble bubble)
        {
            if(bubble == this)
            {
                return;
            }

            if(!isPoppable)
            {
                return;
            }

            // The buffer is filled with this cell's neighbors; the popped bubble must match one of
            // them to cause a transform.
            board.GetNeighborIndices(col, row, neighborIndices);

            foreach(GridPosition i in neighborIndices)
            {
                if(bubble.col == i.col && bubble.row == i.row)
                {
                    OnAdjacentBubblePopped(bubble);
                    return;
                }
            }
        }

        public virtual void OnBubblePopEnded(IBubble bubble)
        {}

        protected virtual void OnAdjacentBubblePopped(IBubble bubble)
        {
            // Turn bubble already morphed
            if(isRevealed)
            {
                return;
            }

            // Can't morph into empty bubble
            if(bubble.bubbleColorMask.HasMultipleColors() || !bubble.bubbleColorMask.HasColor())
            {
                // This is reached when the neighbor has several colors or none, so only a
                // single-colored neighbor is ever copied.
                return;
            }

            var bubbleCountOnBoard = GetBubbleCountOnBoard();
            // If the live count still equals the count taken at the throw, the transform is
            // skipped.
            if(bubbleCountAtTurnStart != null && bubbleCountAtTurnStart.Value == bubbleCountOnBoard)
            {
                return;
            }

            // The neighbor's mask is copied, and isRevealed then blocks any further change until
            // OnSpawn clears it.
            bubbleColorMask = bubble.bubbleColorMask;
            isRevealed = true;

            GameObject popEffect = PoolManager.GetInstance(popEffectPrefab);
            popEffect.transform.parent = gameObject.transform;
            popEffect.transform.localPosition = Vector3.zero;
            popEffect.transform.localScale = Vector3.one;
            popEffect.transform.localRotation = Quaternion.identity;

            if(transformSfx != null)
            {
                AudioManager.instance.PlaySoundEffect(transformSfx);
            }
        }

        #region IHandleBubbleThrown implementation

        public void OnBubbleThrown(IBubble ignore)
        {
            // The counter rises on every call, so it always differs from lastBubbleCountUpdate and
            // the count is taken again on each handler call.
            turnCounter++;

            if(bubbleCountAtTurnStart == null || lastBubbleCountUpdate != turnCounter)
            {
                // The board state got reset, so we can compute determinism for the new turn
                var bubbleCount = 0;
                foreach(IBubble i in board.cells)
                {
                    if(!i.isPopped && !i.isScheduledToPop)
                    {
                        bubbleCount++;
                    }
                }
                bubbleCountAtTurnStart = bubbleCount;
                lastBubbleCountUpdate = turnCounter;
            }
        }

        #endregion

        /// <summary>
        /// Only cells that are neither popped nor scheduled to pop are counted, by the same rule as
        /// the count taken at throw time.
        /// </summary>
        int GetBubbleCountOnBoard()
        {
            var bubbleCount = 0;
            foreach(IBubble i in board.cells)
            {
                if(!i.isPopped && !i.isScheduledToPop)
                {
                    bubbleCount++;
                }
            }
            return bubbleCount;
        }

        public override void OnSpawn()
        {
            // Must set mask first for the art to properly prespawn from 'ready' state
            bubbleColorMask = BubbleColorMask.none;
            isRevealed = false;

            base.OnSpawn();
        }
    }
}
