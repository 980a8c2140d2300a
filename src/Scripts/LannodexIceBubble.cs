/*
 * Ice bubble that takes a color from an adjacent pop and spreads it through connected ice bubbles.
 * A pop next to it, unless muffled, starts ChainMe with the popped bubble's color mask, or with
 * its pending mask if it is another ice bubble. ChainMe records the mask and a delay, recurses
 * into ice neighbours with the delay increased by m_shiftDelay, and starts ScheduleShift once.
 * ScheduleShift counts the delay down, then applies the mask and spawns a shift effect. A prime
 * explode pop or a thrown super bubble sets a muffle flag that blocks reactions until
 * OnBubblePopEnded clears it.
 */
using UnityEngine;
using System.Collections;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    public class LannodexIceBubble : ColoredBubble, IHandleBubblePop, IHandleBubbleThrown
    {
        [SerializeField] private GameObject m_artPrefab = null;
        [SerializeField] private GameObject m_shiftEffectPrefab = null;
        [SerializeField] private float m_shiftDelay = 0;

        /// <summary>
        /// Six-slot buffer that GetNeighborIndices fills with the hex neighbours; it is allocated
        /// once and reused on every call.
        /// </summary>
        GridPosition[] neighborIndices = { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition() };
        public BubbleShooter.BubbleColorMask potentialMask;

        private bool isRevealed = false;

        /// <summary>
        /// A negative value means no chain delay has been assigned yet. While it is negative,
        /// ChainMe accepts any incoming mask; after that, only a shorter delay is accepted.
        /// </summary>
        private float myDelay = -1;

        public override void OnSpawn()
        {
            SetArt(m_artPrefab, artPlacement);
            base.OnSpawn();
        }

        private bool muffle = false;

        /// <summary>
        /// The handle bubble pop method.
        /// This reacts when the popped bubble is adjacent to this one.
        /// </summary>
        public void OnBubblePopped(IBubble bubble)
        {
            if (bubble == this)
                return;
            if (!isPoppable)
                return;
            // Once set, muffle stays true across later pops until OnBubblePopEnded.
            if (null != bubble as PrimeExplodeBubble)
                muffle = true;
            if (!muffle)
            {
                board.GetNeighborIndices(col, row, neighborIndices);
                // Reacts only if the popped bubble sits in one of the six neighbour cells.
                foreach (GridPosition position in neighborIndices)
                {
                    if (bubble.col == position.col && bubble.row == position.row)
                    {
                        OnAdjacentBubblePopped(bubble);
                        break;
                    }
                }
            }


        }

        public void OnBubblePopEnded(IBubble bubble)
        {
            muffle = false;
        }

        public void OnBubbleThrown(IBubble bubble)
        {
            RainbowBubble rb = bubble as RainbowBubble;
            BaseSuperBubble bsb = bubble as BaseSuperBubble;
            if (bsb != null)
            {
                muffle = true;
            }
        }

        protected void OnAdjacentBubblePopped(IBubble bubble)
        {
            if (!isRevealed)
            {
                BaseBubble baseBubble = bubble as BaseBubble;
                if (baseBubble != null)
                {
                    LannodexIceBubble iceBubble = bubble as LannodexIceBubble;
                    if (iceBubble != null)
                    {
                        StartCoroutine(ChainMe(iceBubble.potentialMask));
                    }
                    else
                    {
                        StartCoroutine(ChainMe(baseBubble.bubbleColorMask));
                    }
                }
            }
        }


        public IEnumerator ChainMe(BubbleShooter.BubbleColorMask mask, float delay = 0)
        {
            // The lower delay wins. A bubble reached by a shorter path overwrites its mask and
            // delay and propagates again, while a longer or equal path stops here, which ends the
            // recursion even around cycles. For example, with m_shiftDelay 0.1, a bubble two steps
            // from the pop gets delay 0.2 unless another path gives it 0.1.
            if (myDelay <0 || myDelay > delay)
            {
                this.potentialMask = mask;
                this.myDelay = delay;
                board.GetNeighborIndices(col, row, neighborIndices);
                LannodexIceBubble[] neighbors = new LannodexIceBubble[6];
                for (int c = 0; c < neighborIndices.Length; c++)
                {
                    // Only layer 0 is checked for ice neighbours.
                    LannodexIceBubble bubble = board.GetCell(neighborIndices[c].col, neighborIndices[c].row, 0) as LannodexIceBubble;
                    if (bubble != null)
                    {
                        StartCoroutine(bubble.ChainMe(mask, delay + m_shiftDelay));
                    }
                }
            }

            if (!isRevealed)
            {
                // Set before starting the shift, so ScheduleShift is started at most once per
                // bubble.
                isRevealed = true;
                StartCoroutine(ScheduleShift());
            }

            yield return null;
        }

        protected IEnumerator ScheduleShift()
        {

            // Counts down by frame time. A later ChainMe can lower myDelay while this loop runs,
            // which shortens the wait.
            while( myDelay > 0)
            {
                myDelay -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // ANY_COLOR means no real color arrived, so the bubble keeps its current mask and no
            // effect spawns.
            if (potentialMask != BubbleColorMask.ANY_COLOR)
            {
                bubbleColorMask = potentialMask;
                isRevealed = true;
                GameObject obj = PoolManager.GetInstance(m_shiftEffectPrefab);
                obj.transform.parent = this.gameObject.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.identity;
            }

            yield return null;
        }
    }

}
