/*
 * Super bubble that clears a column above itself. On activation it plays its sound, announces
 * itself and schedules its own pop 1 to 1.5 s later. A coroutine shows the pooled effect, waits
 * m_effectDelay, then schedules pops on the nine rows above, one row every 0.1 s.
 */
using System.Collections;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class NorthSuperBubble : BaseSuperBubble
    {
        [SerializeField]
        private GameObject m_superEffect;
        [SerializeField]
        private AudioClip m_activateSFX;

        [SerializeField]
        private float m_effectDelay = 0.2f;
        private const int SUPER_HEIGHT = 9;

        public override void Activate()
        {
            if (m_activateSFX != null)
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
            // Rows alternate between two and three cells. Odd steps take the cell plus the
            // neighbour on the side given by the row's parity, and even steps take the cell and
            // both sides. For example, from column 4, row 10 (even, so xDir is -1): row 9 gets
            // columns 3 and 4, and row 8 gets columns 3, 4 and 5.
            int xDir = row % 2 == 1 ? 1 : -1;
            for (int i = 1; i <= SUPER_HEIGHT; i++)
            {
                int rowOffset = row - i;
                float time = i * .1f;
                if(i % 2 == 1)
                {
                    SchedulePopAt(col + xDir, rowOffset, time);
                    SchedulePopAt(col, rowOffset, time);
                }
                else
                {
                    SchedulePopAt(col - 1, rowOffset, time);
                    SchedulePopAt(col, rowOffset, time);
                    SchedulePopAt(col + 1, rowOffset, time);
                }
            }
        }
    }
}
