/*
 * Cover bubble on layer 1 that locks the layer-0 bubble in its own cell. At each turn start it
 * records its six neighbour positions and takes the layer-0 bubble under it as the affected
 * bubble. The affectedBubble setter moves the lock and the drop and pop subscriptions from the old
 * bubble to the new one. The cover pops when a neighbouring layer-0 bubble other than a
 * PrimeExplodeBubble pops, or when a bubble lands next to it. It also drops or pops together with
 * the bubble it covers.
 */
using System.Collections.Generic;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class CoverBubble : BaseBubble, IHandleTurnStart, IHandleBubblePop, IHandleBubbleLanded
    {
        [SerializeField]
        private GameObject artPrefab;

        private const int LAYER = 1;
        public override int layer { get { return LAYER; } }

        private IBubble m_affectedBubble;
        /// <summary>
        /// The order in the setter matters: the old bubble is unsubscribed and unlocked before the
        /// new one is locked and subscribed. Assigning null therefore releases the covered bubble.
        /// Reassigning the same bubble removes and then re-adds its lock and handlers, so they are
        /// not doubled.
        /// </summary>
        private IBubble affectedBubble
        {
            get
            {
                return m_affectedBubble;
            }
            set
            {
                if (m_affectedBubble != null)
                {
                    m_affectedBubble.DropEvent -= OnAffectedBubbleDropped;
                    m_affectedBubble.PopEvent -= OnAffectedBubblePopped;
                    m_affectedBubble.RemoveLock();
                }
                m_affectedBubble = value;
                if (m_affectedBubble != null)
                {
                    m_affectedBubble.AddLock();
                    m_affectedBubble.DropEvent += OnAffectedBubbleDropped;
                    m_affectedBubble.PopEvent += OnAffectedBubblePopped;
                }
            }
        }

        private void OnAffectedBubbleDropped(IBubble obj)
        {
            Drop();
            affectedBubble = null;
        }

        public override void Pop()
        {
            base.Pop();
            affectedBubble = null;
        }

        public override void Drop()
        {
            base.Drop();
            affectedBubble = null;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            SetArt(artPrefab, artPlacement);

            // Clears any covered bubble kept from a previous spawn; the real target is taken at
            // the next OnTurnStart.
            affectedBubble = null;
        }

        public override void OnDespawn()
        {
            // Releases the covered bubble first, so it is no longer locked by or wired to this
            // cover once the cover despawns.
            affectedBubble = null;
            base.OnDespawn();
        }

        private void OnAffectedBubblePopped(IBubble bubble)
        {
            Pop();
            affectedBubble = null;
        }

        /// <summary>
        /// Reused buffers: temp receives the six neighbour positions from the board, and
        /// neighborPositions keeps them for the pop and land checks until the next turn start.
        /// </summary>
        GridPosition[] temp;
        HashSet<GridPosition> neighborPositions;
        public void OnTurnStart()
        {
            if (neighborPositions == null)
            {
                neighborPositions = new HashSet<GridPosition>();
            }
            if (temp == null)
            {
                temp = new GridPosition[6];
                for (int i = 0; i < temp.Length; i++) temp[i] = new GridPosition();
            }
            neighborPositions.Clear();
            board.GetNeighborIndices(col, row, temp);
            neighborPositions.UnionWith(temp);
            affectedBubble = board.GetCell(col, row, 0);
        }

        const int defaultLayer = 0;
        public void OnBubblePopped(IBubble bubble)
        {
            // Only layer-0 bubbles count, so another cover popping next door does not set this one
            // off.
            if (bubble.layer != defaultLayer) return;
            GridPosition pos = new GridPosition(bubble.col, bubble.row);
            bool neighbor = neighborPositions.Contains(pos);
            if (neighbor && !(bubble is PrimeExplodeBubble))
            {
                Pop();
            }
        }
        public void OnBubblePopEnded(IBubble bubble) { }
        public void OnBubbleLanded(IBubble bubble)
        {
            GridPosition pos = new GridPosition(bubble.col, bubble.row);
            bool neighbor = neighborPositions.Contains(pos);
            if (neighbor) Pop();
        }
    }
}
