/*
 * A bubble that, once it has come below the board's top limit, extends a string one cell per turn
 * end in its set hex direction and locks each bubble the string covers. Covered bubbles are kept
 * in order from the ball outward. When one of them pops, it and every bubble beyond it are
 * released and the string shrinks to match. Touching the ball after activation pops it, which
 * releases all locks, and its pop animation first retracts the string to zero. The string is drawn
 * by scaling stringTransform along x, and ExtendString animates that scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class YarnBallBubble : BaseBubble, IHandleBubbleTouchAfterActivation, IHandleTurnEnd, IHandleBubblePop, IHandleZOrderOnBoard
    {
        [SerializeField]
        private AudioClip yarnExtendSfx;

        private Coroutine extendCoroutine;

        /// <summary>
        /// Set on the first turn end that finds the ball at or below maxY and kept until the next
        /// spawn, so the ball keeps extending even if it moves back above.
        /// </summary>
        private bool activated;

        /// <summary>
        /// Covered bubbles, ordered from the yarn ball outward; each one holds one lock that
        /// AddBubble added.
        /// </summary>
        private List<IBubble> m_affectedBubbles;
        private List<IBubble> affectedBubbles
        {
            get
            {
                if (m_affectedBubbles == null)
                {
                    m_affectedBubbles = new List<IBubble>();
                }
                return m_affectedBubbles;
            }
        }

        [SerializeField]
        private GameObject artPrefab;
        [SerializeField]
        protected Transform stringTransform;

        [SerializeField]
        private HexDirection m_direction;
        public virtual HexDirection direction
        {
            get { return m_direction; }
            set
            {
                m_direction = value;
                // Art and string rotate together about z: right 0, topRight 60, topLeft 120, left
                // 180, bottomLeft 240 degrees, and any other direction 300.
                if(m_direction == HexDirection.right)
                {
                    bubbleArt.transform.localRotation = Quaternion.Euler(Vector3.forward * 0);
                    stringTransform.localRotation = Quaternion.Euler(Vector3.forward * 0);
                }
                else if(m_direction == HexDirection.left)
                {
                    bubbleArt.transform.localRotation = Quaternion.Euler(Vector3.forward * 180);
                    stringTransform.localRotation = Quaternion.Euler(Vector3.forward * 180);
                }
                else if(m_direction == HexDirection.topRight)
                {
                    bubbleArt.transform.localRotation = Quaternion.Euler(Vector3.forward * 60);
                    stringTransform.localRotation = Quaternion.Euler(Vector3.forward * 60);
                }
                else if(m_direction == HexDirection.topLeft)
                {
                    bubbleArt.transform.localRotation = Quaternion.Euler(Vector3.forward * 120);
                    stringTransform.localRotation = Quaternion.Euler(Vector3.forward * 120);
                }
                else if(m_direction == HexDirection.bottomLeft)
                {
                    bubbleArt.transform.localRotation = Quaternion.Euler(Vector3.forward * 240);
                    stringTransform.localRotation = Quaternion.Euler(Vector3.forward * 240);
                }
                else
                {
                    bubbleArt.transform.localRotation = Quaternion.Euler(Vector3.forward * 300);
                    stringTransform.localRotation = Quaternion.Euler(Vector3.forward * 300);
                }
                
            }
        }

        /// <summary>
        /// AddBubble and RemoveBubble keep list membership and the lock count in step, so every
        /// lock added here is removed through RemoveBubble.
        /// </summary>
        private void AddBubble(IBubble bubble)
        {
            affectedBubbles.Add(bubble);
            bubble.AddLock();
        }

        private void RemoveBubble(IBubble bubble)
        {
            affectedBubbles.Remove(bubble);
            bubble.RemoveLock();
        }

        private void RemoveAllBubbles()
        {
            // Iterates over a copy because RemoveBubble removes entries from the list being
            // walked.
            List<IBubble> affectedCopy = new List<IBubble>(affectedBubbles);
            foreach (IBubble bubble in affectedCopy)
            {
                RemoveBubble(bubble);
            }
        }

        public int numberOfRowsBeforeActivation = 8;

        private int yarnLength;

        public virtual void OnBubblePopped(IBubble bubble)
        {
            if(isPopped || isDropped || isScheduledToPop)
            {
                return;
            }

            // Releases the popped bubble and all bubbles beyond it. With [A, B, C] and B popping,
            // B and C are released and the string is animated to the one-bubble length of 3 cell
            // radii.
            if (affectedBubbles.Contains(bubble))
            {
                int index = affectedBubbles.IndexOf(bubble);
                // The copy keeps the indices stable while RemoveBubble shrinks the original list.
                List<IBubble> affectedCopy = new List<IBubble>(affectedBubbles);
                for (int i = index; i < affectedCopy.Count; i++)
                {
                    RemoveBubble(affectedCopy[i]);
                }
                extendCoroutine = StartCoroutine(ExtendString(affectedBubbles.Count, 0.75f));
            }
        }

        public virtual void OnBubblePopEnded(IBubble bubble)
        {
        }

        public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
        {
            if(isPopped || isScheduledToPop || isDropped)
            {
                return;
            }

            Pop();
        }

        public virtual void OnTurnEnd()
        {
            // Before activation, a turn that ends with the ball above maxY does nothing.
            if(transform.position.y > board.maxY && !activated)
            {
                return;
            }

            activated = true;
            if (isPopped || isScheduledToPop || isDropped)
            {
                return;
            }
            Extend();
        }

        private void Extend()
        {
            int currentLength = affectedBubbles.Count;
            // The count passed is one more than the number of bubbles already covered, so each
            // successful call reaches one cell further.
            GridPosition neighborPosition = Board.GetNeighborIndex(col, row, direction, currentLength + 1);
            IBubble neighbor = board.GetCell(neighborPosition, 0);
            // Extension stops at an empty cell, a bubble that is popped, scheduled or dropped, or
            // another yarn ball; in those cases nothing is added and the string is not animated.
            if (neighbor == null || neighbor.isPopped || neighbor.isScheduledToPop || neighbor.isDropped || neighbor is YarnBallBubble)
            {
                return;
            }
            else
            {
                AddBubble(neighbor);
            }
            extendCoroutine = StartCoroutine(ExtendString(affectedBubbles.Count, 0.75f));
        }

        private IEnumerator ExtendString(int count, float duration)
        {
            Vector3 localScale = stringTransform.localScale;
            float currentLength = localScale.x;
            float targetLength;
            if(count <= 0)
            {
                targetLength = 0;
            }
            else
            {
                // Each covered cell adds one diameter, plus one radius to reach into the last
                // cell. For example, two bubbles with cellRadius 0.5 give a length of 2.5.
                targetLength = count * board.cellRadius * 2 + board.cellRadius;
            }

            // Speed is fixed from the starting length so the change takes about duration seconds;
            // a negative speed shrinks the string.
            float speed = (targetLength - currentLength) / duration;

            // When the string is already within 0.01 of the target, there is no sound and no
            // animation.
            if (Mathf.Abs(targetLength - currentLength) <= 0.01f)
            {
                yield break;
            }

            if(yarnExtendSfx != null)
            {
                AudioManager.instance.PlaySoundEffect(yarnExtendSfx);
            }

            bool done = false;
            while (!done)
            {
                currentLength = stringTransform.localScale.x;
                float delta = speed * Time.deltaTime;
                // The last step is clamped so the scale lands exactly on the target.
                if (Mathf.Abs(delta) >= Mathf.Abs(targetLength - currentLength))
                {
                    delta = targetLength - currentLength;
                    done = true;
                }
                Vector3 newScale = stringTransform.localScale;
                newScale.x += delta;
                stringTransform.localScale = newScale;
                yield return null;
            }
        }

        protected override IEnumerator DropSequenceRoutine()
        {
            // A dropped yarn ball plays the same animation as a pop before the drop end event
            // fires.
            yield return StartCoroutine(PopAnimationSequence());
            DispatchDropEndEvent();
        }

        public override void Pop()
        {
            base.Pop();
            // Popping releases the lock on every covered bubble.
            RemoveAllBubbles();
        }

        protected override IEnumerator PopAnimationSequence()
        {
            if (popEffectPrefab == null)
            {
                yield break;
            }

            gameObject.transform.parent = board.bubbleContainer;

            // Any running extension is stopped first so two routines do not both change the string
            // scale. The retraction then takes 0.3 s and is waited on before the pop effect
            // appears.
            if (extendCoroutine != null)
            {
                StopCoroutine(extendCoroutine);
            }
            extendCoroutine = StartCoroutine(ExtendString(0, 0.3f));

            yield return extendCoroutine;

            // Displays the pop effect
            GameObject popEffect = PoolManager.GetInstance(popEffectPrefab);
            popEffect.transform.parent = gameObject.transform;
            popEffect.transform.localPosition = Vector3.zero;
            popEffect.transform.localScale = Vector3.one;
            popEffect.transform.localRotation = Quaternion.identity;

            if (this.row != -1 && this.col != -1 && !isDropped)
            {
                popEffect.transform.parent = board.bubbleContainer;
            }

            ParticleSystem particleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);

            // Removes the bubble art
            collider2d.enabled = false;
            bubbleArt.SetActive(false);

            // Waits until the effect is over
            while (particleSystem.isPlaying)
            {
                yield return null;
            }
            PoolManager.PoolObject(popEffect);
        }

        public override void Load(Dictionary<string, object> saveData)
        {
            base.Load(saveData);
            // The saved number is converted to int whatever numeric type the save data holds, then
            // cast; setting it rotates both art and string.
            direction = (HexDirection)System.Convert.ToInt32(saveData["direction"]);
        }

        public override Dictionary<string, object> GetSaveData()
        {
            Dictionary<string, object> saveData = base.GetSaveData();
            saveData.Add("direction", direction);
            return saveData;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            activated = false;
            SetArt(artPrefab, artPlacement);
            // Collapses the string so a ball taken from the pool starts with no length.
            stringTransform.localScale = new Vector3(0, stringTransform.localScale.y, stringTransform.localScale.z);
        }

        public override void OnDespawn()
        {
            base.OnDespawn();
            // Releases locks still held when the ball leaves the board without popping.
            RemoveAllBubbles();
        }

        public void HandleZOrderingOnBoard()
        {
            Renderer renderer = stringTransform.GetComponentInChildren<Renderer>();
            renderer.sortingLayerName = "Board";
            // 32767 is the highest sorting order Unity accepts, so the string draws above
            // everything else on the Board layer.
            renderer.sortingOrder = 32767;

            SortingOrder orderController = bubbleArt.GetComponent<SortingOrder>();
            if (!orderController)
            {
                orderController = bubbleArt.AddComponent<SortingOrder>();
            }
            // Art order grows by row, then by column. For example, col 3 and row 2 with 10 columns
            // give 23.
            orderController.sortingOrder = col + row * board.colCount;

            SetSortingLayer sortingLayerController = bubbleArt.GetComponent<SetSortingLayer>();
            if(!sortingLayerController)
            {
                sortingLayerController = bubbleArt.AddComponent<SetSortingLayer>();
            }
            sortingLayerController.sortingLayer = "Foreground";
        }

        public override void HandleOnScreenEnter()
        {
            bubbleArt.SetActive(true);
            
        }

        public override void HandleOnScreenExit()
        {
            bubbleArt.SetActive(false);
        }
    }
}
