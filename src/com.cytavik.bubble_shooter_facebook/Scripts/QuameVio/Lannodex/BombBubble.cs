/*
 * Super bubble that, on activation, plays its sound, announces itself and schedules pops across
 * its neighbours and their neighbours. It schedules its own pop 1 to 1.5 s later. OnSpawn
 * allocates the reusable position buffers once per instance. Activate fills them from the board's
 * neighbour lookup and collects them into a set, which removes duplicates. A coroutine shows the
 * pooled effect and waits m_effectDelay. It then schedules each collected position to pop after a
 * random delay of up to half a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class BombBubble : BaseSuperBubble
    {
        [SerializeField]
        private GameObject m_superEffect;
        [SerializeField]
        private AudioClip m_bombActivateSFX;
        [SerializeField]
        private float m_effectDelay = 0.2f;

        /// <summary>
        /// m_neighbors holds the blast area. m_immediateNeighbors holds the six cells around the
        /// bomb, and m_farNeighbors[i] holds the six cells around immediate neighbour i.
        /// </summary>
        private HashSet<GridPosition> m_neighbors;
        private GridPosition[] m_immediateNeighbors;
        private GridPosition[][] m_farNeighbors;

        public override void OnSpawn()
        {
            Debug.Log("BombBubble has spawned.");

            if (m_neighbors == null) m_neighbors = new HashSet<GridPosition>();
            if (m_immediateNeighbors == null)
            {
                m_immediateNeighbors = new GridPosition[6];
                for (int i = 0; i < m_immediateNeighbors.Length; i++)
                {
                    m_immediateNeighbors[i] = new GridPosition();
                }
            }
            if (m_farNeighbors == null)
            {
                m_farNeighbors = new GridPosition[6][];
                for (int i = 0; i < m_farNeighbors.Length; i++)
                {
                    m_farNeighbors[i] = new GridPosition[6];
                    for (int j = 0; j < 6; j++)
                    {
                        m_farNeighbors[i][j] = new GridPosition();
                    }
                }
            }
            base.OnSpawn();
        }

        public override void Activate()
        {
            Debug.Log("ACTIVATE is running.");
            if (m_bombActivateSFX)
            {
                AudioManager.instance.PlaySoundEffect(m_bombActivateSFX);
            }
            AnnounceSuperActivated();

            if (m_immediateNeighbors == null) Debug.LogError("Did OnSpawn not run?");
            board.GetNeighborIndices(col, row, m_immediateNeighbors);
            m_neighbors.Clear();
            // The set merges overlapping rings. The 6 immediate cells plus 6 around each of them
            // make 42 entries, but any cell reached more than once is kept once.
            m_neighbors.UnionWith(m_immediateNeighbors);
            for (int i = 0; i < m_immediateNeighbors.Length; i++)
            {
                board.GetNeighborIndices(m_immediateNeighbors[i], m_farNeighbors[i]);
                m_neighbors.UnionWith(m_farNeighbors[i]);
            }

            StartCoroutine(StartPoppingBubblesAfterDelay(m_effectDelay));

            // Random.value lies in [0,1], so the bomb's own pop delay is 1 to 1.5 s. With the
            // default m_effectDelay of 0.2, the neighbour pops are requested at 0.2 s with delays
            // of up to 0.5 s.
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
            foreach (GridPosition pos in m_neighbors)
            {
                SchedulePopAt(pos.col, pos.row, .5f * UnityEngine.Random.value);
            }
        }
    }
}
