/*
 * Clears bubbles around this bubble when it is activated, either through a touching bubble or a
 * direct call to Activate. For each of the six cells next to it, a colored neighbor starts a
 * breadth-first flood over connected bubbles of matching color. Every bubble found is scheduled to
 * pop with a delay that grows with its step count from that neighbor. Neighbors without a color
 * are popped at once if poppable. The bubble then schedules its own pop and hands over to the base
 * activation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class RainbowBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        [SerializeField] private GameObject artPrefab;

        public override BubbleColorMask bubbleColorMask { get { return m_bubbleColorMask; } }

        public override void Activate()
        {
            // Six slots that GetNeighborIndices overwrites with the surrounding cells; some may
            // fall outside the board and are filtered out below.
            GridPosition[] neighborIndices = new GridPosition[]
            {
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition()
            };
            board.GetNeighborIndices(col, row, neighborIndices);
            foreach (GridPosition neighborIndex in neighborIndices)
            {
                if (!board.IsValidGridPosition(neighborIndex))
                {
                    continue;
                }
                IBubble neighbor = board.GetCell(neighborIndex.col, neighborIndex.row, 0);
                if (neighbor == null)
                {
                    continue;
                }
                // Neighbors already scheduled to pop are left alone here, so they are not
                // scheduled again by this loop.
                if (neighbor.isScheduledToPop)
                {
                    continue;
                }
                if (neighbor.bubbleColorMask.HasColor())
                {
                    List<BubbleDistance> bubblesConnectedToNeighbor = GetConnectedBubblesWithSameColor(neighbor);
                    float delay = 0f;
                    // Each step away from the neighbor adds 0.1 s: the neighbor itself pops at 0 s
                    // and a bubble two steps away at 0.2 s, because the base delay stays 0.
                    float addedDelayPerDistance = 0.1f;
                    foreach (BubbleDistance bubble in bubblesConnectedToNeighbor)
                    {
                        bubble.bubble.SchedulePop(delay + addedDelayPerDistance * bubble.distance, true);
                    }
                }
                else if(neighbor.isPoppable)
                {
                    neighbor.SchedulePop(0f, true);
                }
            }
            // The rainbow bubble's own pop is scheduled with no delay, after all its neighbors
            // have been handled.
            SchedulePop(0, false);
            base.Activate();
        }

        /// <summary>
        /// Breadth-first search from firstBubble that returns every reachable, poppable bubble of
        /// matching color together with its step distance. It returns an empty list when
        /// firstBubble has no color or is not poppable.
        /// </summary>
        private List<BubbleDistance> GetConnectedBubblesWithSameColor(IBubble firstBubble)
        {
            List<BubbleDistance> bubblesInRange = new List<BubbleDistance>();
            HashSet<IBubble> visitedBubbles = new HashSet<IBubble>();
            List<BubbleDistance> bubblesToVisit = new List<BubbleDistance>();
            // Mirrors bubblesToVisit in the same order, so bubbles that are queued but not yet
            // processed can be recognised and are not queued a second time.
            List<IBubble> bubblesBeingVisited = new List<IBubble>();

            if (!firstBubble.bubbleColorMask.HasColor())
            {
                return bubblesInRange;
            }

            if(!firstBubble.isPoppable)
            {
                return bubblesInRange;
            }

            bubblesToVisit.Add(new BubbleDistance(firstBubble, 0));
            bubblesBeingVisited.Add(firstBubble);
            GridPosition[] neighborIndices = new GridPosition[]
            {
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition()
            };

            while (bubblesToVisit.Count > 0)
            {
                BubbleDistance bubble = bubblesToVisit[0];
                bubblesInRange.Add(bubble);
                visitedBubbles.Add(bubble.bubble);
                // Both lists lose their front entry together, which keeps them aligned as one
                // first-in first-out queue.
                bubblesToVisit.RemoveAt(0);
                bubblesBeingVisited.RemoveAt(0);
                board.GetNeighborIndices(bubble.bubble.col, bubble.bubble.row, neighborIndices);
                foreach (GridPosition neighborIndex in neighborIndices)
                {
                    if (!board.IsValidGridPosition(neighborIndex))
                    {
                        continue;
                    }
                    IBubble neighbor = board.GetCell(neighborIndex.col, neighborIndex.row, 0);
                    if (neighbor == null)
                    {
                        continue;
                    }

                    if (!neighbor.isPoppable)
                    {
                        continue;
                    }

                    if (visitedBubbles.Contains(neighbor) || bubblesBeingVisited.Contains(neighbor))
                    {
                        continue;
                    }

                    if (neighbor.isScheduledToPop)
                    {
                        continue;
                    }

                    // Color is matched against the bubble being expanded rather than firstBubble,
                    // so the match is checked link by link along the chain.
                    if (!neighbor.bubbleColorMask.IsColor(bubble.bubble.bubbleColorMask))
                    {
                        continue;
                    }
                    
                    bubblesToVisit.Add(new BubbleDistance(neighbor, bubble.distance + 1));
                    bubblesBeingVisited.Add(neighbor);
                }
            }

            return bubblesInRange;
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if(!isPoppable)
            {
                return;
            }

            Activate();
        }

        public override void OnSpawn()
        {
            SetArt(artPrefab, artPlacement);
            base.OnSpawn();
        }
    }
}
