/*
 * Launches a burst of physics-driven bubbles from the queue's firework spawn point and pops each
 * one after a random delay, reporting progress through events. Init must supply the board and
 * queue before StartBubbleFireworks is called. That call clears the queue and runs a coroutine
 * that spawns a bubble about every 0.1 seconds until the count is spent. Each bubble gets its own
 * pop coroutine. The sequence then waits until as many pops have ended as bubbles were launched,
 * and only then raises the end event.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BubbleFireworkLauncher : MonoBehaviour
    {
        [SerializeField]
        private Animator vfxAnimator;
        [SerializeField]
        private string vfxOnParameter;
        [SerializeField]
        private AudioClip bubbleFireSfx;

        public float verticalForce = 800f;
        public float minHorizontalForce = -150f;
        public float maxHorizontalForce = 150f;
        public float minPopDelay = 4.0f;
        public float maxPopDelay = 4.0f;
        public float minTorque;
        public float maxTorque;

        public BubbleQueue bubbleQueue { get; private set; }
        public Board board { get; private set; }

        public event Action BubbleFireworkStartEvent;

        public event Action BubbleFireworkEndEvent;

        public event Action<IBubble> BubbleLaunchedEvent;

        public event Action<IBubble> BubblePopEndedEvent;

        public int bubbleCount { get; private set; }

        /// <summary>
        /// Whenever it is set, the value is mirrored into the VFX animator's bool parameter, if an
        /// animator is assigned.
        /// </summary>
        private bool m_isPlaying;
        public bool isPlaying
        {
            get { return m_isPlaying; }
            private set
            {
                m_isPlaying = value;
                if (vfxAnimator)
                {
                    vfxAnimator.SetBool(vfxOnParameter, m_isPlaying);
                }
            }
        }

        /// <summary>
        /// The sequence ends only when these two counts match, so every launched bubble must
        /// eventually raise PopEndEvent.
        /// </summary>
        private int launchedBubbleCount;
        private int poppedBubbleCount;

        public void Init(Board board, BubbleQueue bubbleQueue)
        {
            this.board = board;
            this.bubbleQueue = bubbleQueue;
        }

        public void StartBubbleFireworks(int bubbleCount)
        {
            this.bubbleQueue.ClearQueue();
            this.bubbleCount = bubbleCount;
            StartCoroutine(BubbleFireworksSequence());
        }

        IEnumerator BubbleFireworksSequence()
        {
            this.isPlaying = true;
            if (BubbleFireworkStartEvent != null)
            {
                BubbleFireworkStartEvent();
            }
            launchedBubbleCount = 0;
            poppedBubbleCount = 0;

            float interval = 0.1f;

            if (bubbleFireSfx)
            {
                AudioManager.instance.PlaySoundEffect(bubbleFireSfx);
            }

            // The count drops even when no bubble is generated. For example, a count of 5 always
            // takes five intervals, about half a second, though fewer bubbles may fly.
            while (bubbleCount > 0)
            {
                IBubble newBubble;
                bubbleQueue.GenerateNewBubble(board.levelBubbleColors, out newBubble);
                bubbleCount--;

                if (newBubble != null)
                {
                    newBubble.gameObject.layer = (int)LayerName.BubbleInPlay;
                    newBubble.gameObject.transform.position = bubbleQueue.bubbleFireworkSpawnPoint.position;
                    newBubble.gameObject.transform.localScale = Vector3.one;
                    // A new non-kinematic Rigidbody2D lets gravity pull the bubble down after a
                    // single push. By default that push is 800 upward plus a random sideways force
                    // between -150 and 150.
                    Rigidbody2D rigidbody2d = newBubble.gameObject.AddComponent<Rigidbody2D>();
                    rigidbody2d.isKinematic = false;
                    rigidbody2d.AddForce(Vector2.up * verticalForce + Vector2.right * UnityEngine.Random.Range(minHorizontalForce, maxHorizontalForce));
                    float torque = UnityEngine.Random.Range(minTorque, maxTorque);
                    rigidbody2d.AddTorque(torque);
                    // With the default 4 to 4 range, every bubble pops four seconds after launch.
                    float popDelay = UnityEngine.Random.Range(minPopDelay, maxPopDelay);
                    StartCoroutine(SchedulePop(newBubble, popDelay));

                    launchedBubbleCount++;

                    if (BubbleLaunchedEvent != null)
                    {
                        BubbleLaunchedEvent(newBubble);
                    }
                }

                yield return StartCoroutine(Timer(interval));
            }

            while (launchedBubbleCount != poppedBubbleCount)
            {
                yield return null;
            }
            this.isPlaying = false;
            if (BubbleFireworkEndEvent != null)
            {
                BubbleFireworkEndEvent();
            }
        }

        private IEnumerator Timer(float delay)
        {
            // Accumulates scaled Time.deltaTime, so a zero time scale stalls the timer; any
            // positive delay waits at least one frame.
            float elapsedTime = 0f;
            while (elapsedTime < delay)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }

        IEnumerator SchedulePop(IBubble bubble, float delay)
        {
            yield return StartCoroutine(Timer(delay));

            // The handler is subscribed before Pop so that a pop which ends within the call is
            // still counted. The rigidbody is removed so physics stops moving the bubble while it
            // pops.
            bubble.PopEndEvent += OnBubblePopped;
            Rigidbody2D rigidbody2d = bubble.gameObject.GetComponent<Rigidbody2D>();
            Destroy(rigidbody2d);

            bubble.Pop();
        }

        void OnBubblePopped(IBubble bubble)
        {
            // Unsubscribing keeps a reused bubble from being counted again in a later run.
            bubble.PopEndEvent -= OnBubblePopped;
            poppedBubbleCount++;
            if (BubblePopEndedEvent != null)
            {
                BubblePopEndedEvent(bubble);
            }
        }

        internal void Finish()
        {
            // bubbleCount reaches zero only once the launch loop has spent it, so a non-zero value
            // means launching had not finished.
            if (bubbleCount != 0)
            {
                LogIt.Error("BubbleFireworkLauncher", "Finish had a non zero bubbleCount.");
            }
        }
    }
}
