/*
 * Super bubble that pops a V-shaped spread opening upward. On activation it plays its sound,
 * announces itself and schedules its own pop 1 to 1.5 s later. A coroutine shows the pooled
 * effect, waits m_effectDelay and picks a pattern by row parity. Each pattern schedules four cells
 * on each of the four rows above, each row 0.2 s later than the one below, so the arms widen as
 * they rise.
 */
using System;
using System.Collections;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class VeeSuperBubble : BaseSuperBubble
    {
        [SerializeField]
        private GameObject m_superEffect;
        [SerializeField]
        private AudioClip m_activateSFX;
        [SerializeField]
        private float m_effectDelay = 0.2f;

        public override void Activate()
        {
            if (m_activateSFX)
            {
                AudioManager.instance.PlaySoundEffect(m_activateSFX);
            }
            AnnounceSuperActivated();

            StartCoroutine(StartPoppingBubblesAfterDelay(m_effectDelay));

            SchedulePop(1f + .5f * UnityEngine.Random.value);

            base.Activate();
        }

        private IEnumerator StartPoppingBubblesAfterDelay(float delay)
        {
            GameObject superEffect = PoolManager.GetInstance(m_superEffect);
            superEffect.transform.position = this.transform.position;
            superEffect.GetComponent<Animator>().SetTrigger("On");
            yield return new WaitForSeconds(delay);

            PopBubbles();
        }

        private void PopBubbles()
        {
            // Even and odd rows use separate column tables, because the same column offset lands
            // in a different place depending on row parity.
            if (row % 2 == 0)
            {
                PopBubblesEven();
            }
            else
            {
                PopBubblesOdd();
            }
        }
        /// <summary>
        /// From column 5, row 7: row 6 gets columns 4 to 7 at 0.2 s and row 5 gets 3, 4, 6 and 7.
        /// Row 4 gets 3, 4, 7 and 8, and row 3 gets 2, 3, 7 and 8 at 0.8 s.
        /// </summary>
        private void PopBubblesOdd()
        {
            Debug.Log("PopBubblesOdd");
            SchedulePopAt(col + 2, row - 1, .2f);
            SchedulePopAt(col + 1, row - 1, .2f);
            SchedulePopAt(col, row - 1, .2f);
            SchedulePopAt(col - 1, row - 1, .2f);
            
            SchedulePopAt(col - 2, row - 2, .4f);
            SchedulePopAt(col - 1, row - 2, .4f);
            SchedulePopAt(col + 1, row - 2, .4f);
            SchedulePopAt(col + 2, row - 2, .4f);
            
            SchedulePopAt(col - 2, row - 3, .6f);
            SchedulePopAt(col - 1, row - 3, .6f);
            SchedulePopAt(col + 2, row - 3, .6f);
            SchedulePopAt(col + 3, row - 3, .6f);

            SchedulePopAt(col - 3, row - 4, .8f);
            SchedulePopAt(col - 2, row - 4, .8f);
            SchedulePopAt(col + 2, row - 4, .8f);
            SchedulePopAt(col + 3, row - 4, .8f);
        }

        /// <summary>
        /// From column 5, row 8: row 7 gets columns 3 to 6 at 0.2 s and row 6 gets 3, 4, 6 and 7.
        /// Row 5 gets 2, 3, 6 and 7, and row 4 gets 2, 3, 7 and 8 at 0.8 s.
        /// </summary>
        private void PopBubblesEven()
        {
            Debug.Log("PopBubblesEven");
            SchedulePopAt(col - 2, row - 1, .2f);
            SchedulePopAt(col - 1, row - 1, .2f);
            SchedulePopAt(col, row - 1, .2f);
            SchedulePopAt(col + 1, row - 1, .2f);

            SchedulePopAt(col - 2, row - 2, .4f);
            SchedulePopAt(col - 1, row - 2, .4f);
            SchedulePopAt(col + 1, row - 2, .4f);
            SchedulePopAt(col + 2, row - 2, .4f);

            SchedulePopAt(col - 3, row - 3, .6f);
            SchedulePopAt(col - 2, row - 3, .6f);
            SchedulePopAt(col + 1, row - 3, .6f);
            SchedulePopAt(col + 2, row - 3, .6f);

            SchedulePopAt(col - 3, row - 4, .8f);
            SchedulePopAt(col - 2, row - 4, .8f);
            SchedulePopAt(col + 2, row - 4, .8f);
            SchedulePopAt(col + 3, row - 4, .8f);
        }
    }
}
