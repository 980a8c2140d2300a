/*
 * After Activate, the fireball pops each frame, in LateUpdate, every live bubble on physics layer
 * 8 within half a cell radius of it. It stops only within a band of rowLength rows, measured from
 * the lowest bubble it first touched. The flight ends when the fireball climbs to the band's top,
 * where it is clamped, or when it stops moving between frames. At that point it schedules its own
 * pop and raises its activate event once. OnSpawn clears all per-flight state, so a pooled
 * instance starts fresh.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class FireballBubble : BaseBubble, IDontLandOnBoard
    {
        [SerializeField]
        private int rowLength = 6;
        [SerializeField]
        private GameObject artPrefab;
        [SerializeField]
        private AudioClip swooshSfx;

        /// <summary>
        /// Once this is set, the flight is over and LateUpdate returns at once.
        /// </summary>
        private bool m_isDone;
        private bool isActivated;

        /// <summary>
        /// This holds the lowest y among the bubbles in the first overlap that found any; it fixes
        /// the bottom of the burn band.
        /// </summary>
        private float? firstBubblePosition;
        /// <summary>
        /// This is the position at the end of the previous LateUpdate, used to detect that the
        /// fireball has stopped.
        /// </summary>
        private Vector3? previousPosition;

        public bool isDone
        {
            get
            {
                return m_isDone;
            }
            private set
            {
                m_isDone = value;
            }
        }

        /// <summary>
        /// The base activation is not called here; the activate event is raised later from
        /// LateUpdate, when the flight ends.
        /// </summary>
        public override void Activate()
        {
            isActivated = true;

            if(swooshSfx)
            {
                AudioManager.instance.PlaySoundEffect(swooshSfx);
            }
        }

        public void FinishedTrajectory()
        {

        }

        void LateUpdate()
        {
            if(!isActivated || isDone)
            {
                return;
            }

            bool shouldSetDone = false;

            if(firstBubblePosition.HasValue)
            {
                // The band top is firstBubblePosition + (rowLength - 1) row spacings; with
                // rowLength 6 and a spacing of 0.5, that is 2.5 above the first bubble.
                if (gameObject.transform.position.y >= firstBubblePosition.Value + ((rowLength - 1) * board.verticalDistanceBetweenBubbles))
                {
                    var transPos = gameObject.transform.position;
                    transPos.y = firstBubblePosition.Value + ((rowLength - 1) * board.verticalDistanceBetweenBubbles);
                    gameObject.transform.position = transPos;
                    shouldSetDone = true;
                }
            }

            if(previousPosition.HasValue)
            {
                var move = gameObject.transform.position - previousPosition.Value;
                // No movement since the last frame means the fireball is no longer travelling.
                if (move.magnitude <= Mathf.Epsilon)
                {
                    shouldSetDone = true;
                }
            }

            // The overlap check below still runs on this frame, so bubbles at the final position
            // pop too.
            if (shouldSetDone)
            {
                isDone = true;
                SchedulePop();
                RaiseActivateEvent();
            }

            int layerMask = 1 << 8;
            // The radius is half the cell radius, so only bubbles near the fireball's center are
            // hit.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(gameObject.transform.position, board.cellRadius * 0.5f, layerMask);
            if(colliders != null)
            {
                // The band's origin is fixed once, from the first frame whose overlap contains any
                // bubble, and is then kept for the rest of the flight.
                if(!firstBubblePosition.HasValue)
                {
                    foreach (var col in colliders)
                    {
                        IBubble bubble = col.GetComponent<IBubble>();
                        if(bubble != null)
                        {
                            if(!firstBubblePosition.HasValue)
                            {
                                firstBubblePosition = bubble.gameObject.transform.position.y;
                            }
                            else
                            {
                                firstBubblePosition = Mathf.Min(firstBubblePosition.Value, bubble.gameObject.transform.position.y);
                            }
                        }
                    }
                }

                foreach (var col in colliders)
                {
                    IBubble bubble = col.GetComponent<IBubble>();
                    if(bubble != null && !bubble.isDropped && !bubble.isPopped && !bubble.isScheduledToPop)
                    {
                        if(firstBubblePosition.HasValue)
                        {
                            //If it is in the outer ring, ignore it
                            if(bubble.gameObject.transform.position.y > firstBubblePosition.Value + ((rowLength - 1) * board.verticalDistanceBetweenBubbles))
                            {
                                continue;
                            }
                        }

                        // A zero delay schedules the pop at once, and the isScheduledToPop check
                        // then skips this bubble on later frames.
                        bubble.SchedulePop(0f);
                    }
                }
            }

            // This is stored after the checks, so the next frame compares against this frame's
            // final position, including any clamp.
            previousPosition = gameObject.transform.position;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            isDone = false;
            isActivated = false;
            firstBubblePosition = null;
            previousPosition = null;

            SetArt(artPrefab, artPlacement);
        }
    }
}
