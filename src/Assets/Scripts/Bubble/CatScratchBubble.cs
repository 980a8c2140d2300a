/*
 * When activated, the bubble scratches its own row and the row above it. Each live bubble in those
 * rows, from the board's first occupied row down, is scheduled to pop after its own random delay,
 * and a pooled scratch effect plays at each cell in that range on the same delay. Then the bubble
 * schedules its own pop and runs the base activation. The effect coroutine waits out the delay
 * frame by frame before spawning, so each cell's pop lands 0.3 seconds after its effect starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class CatScratchBubble : BaseBubble
    {
        [SerializeField]
        private GameObject artPrefab;
        [SerializeField]
        protected GameObject scratchEffectPrefab;

        public override void Activate()
        {
            // Two rows are covered, row - 1 and row itself; for example, row 5 scratches rows 4
            // and 5.
            for (int rowToScratch = row - 1; rowToScratch <= row; rowToScratch++)
            {
                // Odd rows hold one cell fewer than even rows; with colCount 10, odd rows give 9
                // columns and even rows give 10.
                int colCount = rowToScratch % 2 != 0 ? board.colCount - 1 : board.colCount;

                // A row above the first occupied row is skipped entirely, so no effect plays there
                // and nothing is scheduled.
                if(rowToScratch >= (board.firstOccupiedRow))
                {
                    for (int colToScratch = 0; colToScratch < colCount; colToScratch++)
                    {
                        // Each cell draws its own delay in [0, 1], and both its effect and its pop
                        // use that delay.
                        float delay = UnityEngine.Random.Range(0f, 1f);

                        StartCoroutine(PlayScratchEffect(delay, colToScratch, rowToScratch));

                        IBubble otherBubble = board.GetCell(colToScratch, rowToScratch);
                        // The cast check excludes this bubble, so it is not scheduled here; it
                        // schedules itself once the loop ends.
                        if (otherBubble != null &&!otherBubble.isPopped && !otherBubble.isDropped && !otherBubble.isScheduledToPop && otherBubble as CatScratchBubble != this)
                        {
                            otherBubble.SchedulePop(delay + 0.3f);
                        }
                    }
                }

            }

            SchedulePop();

            base.Activate();
        }

        IEnumerator PlayScratchEffect(float delay, int col, int row)
        {
            // Frame time is summed until the delay passes, so the effect starts on the first frame
            // at or after it.
            for (float elapsedTime = 0; elapsedTime < delay; elapsedTime += Time.deltaTime)
            {
                yield return null;
            }
            
            GameObject scratchEffect = PoolManager.GetInstance(scratchEffectPrefab);
            scratchEffect.transform.parent = board.bubbleContainer;
            scratchEffect.transform.localPosition = board.GetPositionOnBoard(col, row);
            scratchEffect.transform.localScale = Vector3.one;
            scratchEffect.transform.localRotation = Quaternion.identity;

            ParticleEffectPoolable effectPoolable = scratchEffect.GetComponent<ParticleEffectPoolable>();
            // These flags make the pooled effect return itself to the pool once it finishes.
            effectPoolable.autoDestroy = true;
            effectPoolable.poolOnDestroy = true;

            ParticleSystem particleSystem = scratchEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            SetArt(artPrefab, artPlacement);
        }
    }
}
