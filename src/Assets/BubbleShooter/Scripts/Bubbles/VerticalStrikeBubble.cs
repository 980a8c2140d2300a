/*
 * Clears a vertical band of cells from this bubble's row upward when activated. Activate builds
 * the band as numbered layers of one row each. The layers alternate between a narrow set centered
 * on this column and a wider set shifted by row parity to follow the staggered grid, and building
 * stops once a row lies above the board's top limit. PopBubbles then plays an effect on every cell
 * of the band and schedules pops layer by layer, so the strike sweeps upward over time. The layers
 * dictionary is created on spawn and set to null on despawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class VerticalStrikeBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        [SerializeField] private GameObject artPrefab;
        [SerializeField] private GameObject effectPrefab;

        private Dictionary<int, List<GridPosition>> layers;
        public int power = 1;

        [SerializeField]
        private float popDelayUponPlayingEffect = 0.25f;
        [SerializeField]
        private float intervalBetweenPop = 0.1f;

        public override void Activate()
        {
            // Column set for odd layers, chosen by the parity of this bubble's row. With power 1
            // and col 5, an even row gives columns 4 and 5, and an odd row gives 5 and 6.
            List<int> pseudoCols = new List<int>();
            if (row % 2 == 0)
            {
                for (int i = col-power; i < col-power+(power* 2); i++)
                {
                    pseudoCols.Add(i);
                }
            }
            else
            {
                for (int i = col - (power-1); i < col - (power - 1) + (power * 2); i++)
                {
                    pseudoCols.Add(i);
                }
            }

            bool reachedEnd = false;
            int layerIndex = 0;
            while (!reachedEnd)
            {
                int currentRow = row - layerIndex;
                List<GridPosition> currentLayer = new List<GridPosition>();
                // Even layers, including this bubble's own row, span col-(power-1) to
                // col+(power-1), which is just col when power is 1.
                if (layerIndex % 2 == 0)
                {
                    for (int j = col - (power-1); j <= col + (power - 1); j++)
                    {
                        Vector2 positionOnBoard = board.GetPositionOnBoard(col, currentRow);
                        // Building stops once the row's world height, its board position plus the
                        // container offset, passes maxY. The layer in progress is still stored,
                        // holding only the cells gathered before that point.
                        if(positionOnBoard.y + board.bubbleContainer.position.y > board.maxY)
                        {
                            reachedEnd = true;
                            break;
                        }
                        currentLayer.Add(new GridPosition(j, currentRow));
                    }
                }
                else
                {
                    for (int j = 0; j < pseudoCols.Count; j++)
                    {
                        int currentCol = pseudoCols[j];
                        if(board.GetPositionOnBoard(currentCol, currentRow).y + board.bubbleContainer.position.y > board.maxY)
                        {
                            reachedEnd = true;
                            break;
                        }
                        currentLayer.Add(new GridPosition(currentCol, currentRow));
                    }
                }
                layers.Add(layerIndex, currentLayer);
                layerIndex += 1;
            }

            PopBubbles(layers);
            base.Activate();
        }

        protected virtual void PopBubbles(Dictionary<int,List<GridPosition>> pattern)
        {
            foreach (KeyValuePair<int, List<GridPosition>> layerEntry in layers)
            {
                int layerIndex = layerEntry.Key;
                List<GridPosition> currentLayer = layerEntry.Value;

                foreach (GridPosition currentGridPosition in currentLayer)
                {
                    // The effect shows at layerIndex*intervalBetweenPop and the pop follows
                    // popDelayUponPlayingEffect later. With the defaults, layer 3 shows its effect
                    // at 0.3 s and pops at 0.55 s. Effects also play on empty cells.
                    StartCoroutine(ScheduleEffect(layerIndex*intervalBetweenPop, currentGridPosition.col, currentGridPosition.row));
                    IBubble bubble = board.GetCell(currentGridPosition.col, currentGridPosition.row, 0);
                    // Empty cells and bubbles already popped, scheduled, dropped or not poppable
                    // are skipped, so nothing is scheduled twice.
                    if (bubble == null || bubble.isScheduledToPop || bubble.isPopped || bubble.isDropped || !bubble.isPoppable)
                    {
                        continue;
                    }
                    bubble.SchedulePop(popDelayUponPlayingEffect + layerIndex * intervalBetweenPop, false);
                }
            }
        }

        private IEnumerator ScheduleEffect(float delay, int col, int row)
        {
            // Waits frame by frame, adding Time.deltaTime, until delay has passed; a delay of 0
            // shows the effect in the same frame.
            for(float elapsedTime = 0; elapsedTime < delay; elapsedTime+= Time.deltaTime)
            {
                yield return null;
            }
            
            GameObject scratchEffect = PoolManager.GetInstance(effectPrefab);
            scratchEffect.transform.parent = board.bubbleContainer;
            scratchEffect.transform.localPosition = board.GetPositionOnBoard(col, row);
            scratchEffect.transform.localScale = Vector3.one;
            scratchEffect.transform.localRotation = Quaternion.identity;

            ParticleEffectPoolable effectPoolable = scratchEffect.GetComponent<ParticleEffectPoolable>();
            // The pooled effect is set to remove itself and go back to the pool when it finishes.
            effectPoolable.autoDestroy = true;
            effectPoolable.poolOnDestroy = true;

            ParticleSystem particleSystem = scratchEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if (!isPoppable)
            {
                return;
            }

            Activate();
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            layers = new Dictionary<int, List<GridPosition>>();
            SetArt(artPrefab, artPlacement);
        }

        public override void OnDespawn()
        {
            layers = null;
            base.OnDespawn();
        }
    }
}
