/*
 * Super bubble that, once activated and shot, does not land on the board but sweeps through it,
 * popping each bubble its path touches. On every physics step, FixedUpdate casts a circle of the
 * board's cell radius from the last position to the current one. That way, fast movement between
 * steps still hits the bubbles in between. m_hitBubbles makes sure each hit object is handled once
 * per activation. After the first hit, travelled distance is summed. Once it passes
 * SUPER_DISTANCE, or when FinishedTrajectory is called, End stops the sweep and pops this bubble.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class BounceSuperBubble : BaseSuperBubble, IDontLandOnBoard, INotifyWhenShot
    {
        [SerializeField]
        private AudioClip m_launchSfx;

        public bool isDone { get; private set; }

        private const float SUPER_DISTANCE = 6f;
        private bool isOn { get; set; }
        private bool isColliding { get; set; }

        private Vector2 m_lastPos;
        private float m_totalDistance;
        /// <summary>
        /// Fixed buffer of five: a step that touches more than five colliders handles only the
        /// first five returned.
        /// </summary>
        private RaycastHit2D[] m_results = new RaycastHit2D[5];
        private HashSet<GameObject> m_hitBubbles = new HashSet<GameObject>();
        
        public override void Activate()
        {
            AnnounceSuperActivated();

            base.Activate();

            isOn = true;
            isDone = false;
            isColliding = false;
            m_lastPos = this.transform.position;
            m_hitBubbles.Clear();
            m_totalDistance = 0f;
        }

        public void NotifyShot()
        {
            if(m_launchSfx != null)
            {
                AudioManager.instance.PlaySoundEffect(m_launchSfx);
            }
        }

        private void End()
        {
            isOn = false;
            isDone = true;
            isColliding = false;
            Pop();
        }

        public void FinishedTrajectory()
        {
            End();
        }

        private void FixedUpdate()
        {
            if (isOn)
            {
                Vector2 pos = this.transform.position;
                Vector2 diff = pos - m_lastPos;
                Vector2 dir = diff.normalized;
                float dist = diff.magnitude;
                int hitCount = Physics2D.CircleCastNonAlloc(m_lastPos, board.cellRadius, dir,
                    m_results, dist, 256);
                for (int i = 0; i < hitCount && i < m_results.Length; i++)
                {
                    TryPopBubble(m_results[i].collider.gameObject);
                }
                m_lastPos = pos;
                if (isColliding)
                {
                    // Distance counts only once a hit has happened, including the step of the
                    // first hit. With steps of 0.5 units, the sum first exceeds 6 on the 13th such
                    // step, which ends the sweep.
                    m_totalDistance += dist;
                    if (m_totalDistance > SUPER_DISTANCE)
                    {
                        End();
                    }
                }
            }
        }

        private void OnEnable()
        {
            // Reset on enable, so a reused object stays inert until Activate turns it on.
            isColliding = isDone = isOn = false;
        }

        private void TryPopBubble(GameObject hitObject)
        {
            if (hitObject == null || m_hitBubbles.Contains(hitObject)) return;
            
            BaseBubble bubble = hitObject.GetComponent<BaseBubble>();
            if (bubble != null)
            {
                isColliding = true;
                m_hitBubbles.Add(hitObject);
                LightBubble(bubble);
                // Non-poppable bubbles are skipped, except a PrimeExplodeBubble that has not
                // popped yet; that one is popped directly.
                if (bubble.isPoppable)
                {
                    bubble.Pop();
                }
                else
                {
                    PrimeExplodeBubble peb = bubble as PrimeExplodeBubble;
                    if (peb != null && !peb.isPopped)
                    {
                        peb.Pop();
                    }
                }
            }
        }

        private void LightBubble(BaseBubble bubble)
        {
            ILightable lightable = bubble as ILightable;
            if (lightable != null)
            {
                lightable.Light();
            }
        }
    }
}
