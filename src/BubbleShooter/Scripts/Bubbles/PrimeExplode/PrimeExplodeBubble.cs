/*
 * A bubble that flips between primed and unprimed at each turn end and cannot be popped directly.
 * OnTurnStart caches the hex neighbor positions of its cell and the ring beyond them. When a
 * bubble lands in one of those neighbor positions, that bubble and this one both pop. Popping
 * while primed and not dropped also pops the top bubble of each cell within two steps that is
 * poppable or is itself a primed PrimeExplodeBubble. The primed explosion plays a pooled particle
 * effect in place of the normal pop. The primed flag is mirrored to an animator bool and saved
 * under "primed".
 */
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex {
    public class PrimeExplodeBubble :
        BaseBubble,
        IHandleTurnEnd,
        IHandleBubbleLanded,
        IHandleTurnStart {
        /// <summary>
        /// Used both as the save-data key and as the animator bool name.
        /// </summary>
        const string saveDataPrimedKey = "primed";

        [SerializeField]
        GameObject m_artPrefab;
        [SerializeField]
		protected GameObject m_explosionEffectPrefab;
        [SerializeField]
        AudioClip m_explodeSfx;

        bool m_primed;

        /// <summary>
        /// Bubbles gathered during one primed pop; it is a set, so a cell reached through more than
        /// one neighbor is popped only once.
        /// </summary>
        HashSet<IBubble> m_toPop;
        HashSet<GridPosition> m_neighbors;
		/// <summary>
		/// Scratch buffer of hex neighbors, overwritten by each GetNeighborIndices call and shared
		/// by Pop and GetNeighborOfNeighbors.
		/// </summary>
		GridPosition[] m_tempGripPositionArray;
        /// <summary>
        /// Filled by OnTurnStart; OnBubbleLanded, IsNeighbor and Pop read it, so OnTurnStart must
        /// have run since spawn.
        /// </summary>
        GridPosition[] neighborPositions;
        List<GridPosition> neighborNeighborPositions;

        Animator m_artAnimator;

        public override bool isPoppable {
            get { return false; }
        }

        public bool primed {
            get { return m_primed; }
            set {
                // The setter writes to m_artAnimator, which OnSpawn assigns, so primed must not be
                // set before OnSpawn.
                m_primed = value;
                m_artAnimator.SetBool(saveDataPrimedKey, value);
            }
        }

        public void OnBubbleLanded(IBubble bubble) {
            // A bubble that is already popped or scheduled to pop ignores further landings.
            if (isPopped || isScheduledToPop) {
                return;
            }

            // Check to see if we're neighbor's with the incoming bubble:
            if (IsNeighbor(bubble)) {
                // Activate any super bubbles.
                var superBubble = bubble as BaseSuperBubble;
                if (superBubble != null) {
                    // A landing super bubble is activated before it is popped, so its own effect
                    // still runs alongside this pop.
                    bubble.Activate();
                    // call pop, that way the super will still destroy, but we'll pop this bubble too.
                    bubble.Pop();
                } else {
                    bubble.Pop();
                }

                Pop();
            }
        }

        public override void Pop() {
            base.Pop();

            // Only pop those spaces if a player pops this bubble (as long as we're not dropping it, or if it's primed!)
            if (primed && !isDropped) {
                if (m_toPop == null) {
                    m_toPop = new HashSet<IBubble>();
                } else {
                    m_toPop.Clear();
                }

                // For each neighbor position, the top bubble of that cell is collected first, then
                // the top bubbles of all of its neighbors, which covers cells up to two steps
                // away.
                for (int i = 0; i < neighborPositions.Length; ++i) {
                    var gridCells = board.GetCells(neighborPositions[i]);

                    // Check the top of the neighbors
                    if (gridCells != null && gridCells.Count > 0) {
                        // The last entry of a cell's list is its top layer; lower layers are left
                        // alone.
                        var topBubble = gridCells[gridCells.Count - 1];
                        PopTopBubble(topBubble);
                    }

                    if (m_tempGripPositionArray == null) {
                        m_tempGripPositionArray = new GridPosition[GridPosition.numHexNeighbors];
                        for (int j = 0; j < m_tempGripPositionArray.Length; ++j) {
                            m_tempGripPositionArray[j] = new GridPosition();
                        }
                    }
                    board.GetNeighborIndices(neighborPositions[i], m_tempGripPositionArray);
                    // Check all the neighbors for bubbles to pop
                    for (int j = 0; j < m_tempGripPositionArray.Length; ++j) {
                        gridCells = board.GetCells(m_tempGripPositionArray[j]);
                        if (gridCells != null && gridCells.Count > 0) {
                            var topBubble = gridCells[gridCells.Count - 1];
                            PopTopBubble(topBubble);
                        }
                    }
                }

                // Popping runs only after collection, so pops triggered inside this loop cannot
                // change which bubbles were gathered.
                foreach (IBubble bubbleToPop in m_toPop) {
                    bubbleToPop.Pop();
                }
            }

            // Activate runs on every pop, primed or not.
            Activate();
        }

        void PopTopBubble(IBubble topBubble) {
            // Skips bubbles that are already popped or already collected. A non-poppable bubble is
            // added only when it is a primed PrimeExplodeBubble, which then explodes in turn
            // through its own Pop.
            if (topBubble.isPopped == false && m_toPop.Contains(topBubble) == false) {
                var topBubbleAsPrimeExplodeBubble = topBubble as PrimeExplodeBubble;
                if (topBubble.isPoppable) {
                    m_toPop.Add(topBubble);
                } else if (topBubbleAsPrimeExplodeBubble != null && topBubbleAsPrimeExplodeBubble.primed) {
                    m_toPop.Add(topBubble);
                }
            }
        }

        private bool IsNeighbor(IBubble bubble) {
			// Matches by column and row only, so a bubble on any layer of a neighbor cell counts.
			for (int i = 0; i < neighborPositions.Length; ++i) {
				if (neighborPositions[i].col == bubble.col
                 && neighborPositions[i].row == bubble.row) {
                    return true;
                }
			}
			return false;
        }

        public override void OnSpawn() {
            SetArt(m_artPrefab, artPlacement);

            m_artAnimator = bubbleArt.GetComponent<Animator>();
            if (m_artAnimator == null) {
                Debug.LogError("PrimeExplodeBubble was expecting an animator on it's art!");
            }

            base.OnSpawn();
        }


        public void OnTurnStart() {
            // The array is reused across turns, but each entry is replaced with a new GridPosition
            // before GetNeighborIndices fills it.
            if (neighborPositions == null) {
                neighborPositions = new GridPosition[GridPosition.numHexNeighbors];
            }

            for (int i = 0; i < neighborPositions.Length; ++i) {
                neighborPositions[i] = new GridPosition();
            }

            board.GetNeighborIndices(col, row, neighborPositions);

            GetNeighborOfNeighbors();
        }

        void GetNeighborOfNeighbors() {
            // To tell the player what can be spread at the end of their turn, we need to look one row farther out, to find all their neighbors neighbors.
            if (m_neighbors == null) {
                m_neighbors = new HashSet<GridPosition>();
            } else {
                m_neighbors.Clear();
            }

            for (int i = 0; i < neighborPositions.Length; ++i) {
                m_neighbors.Add(neighborPositions[i]);
            }

            if (neighborNeighborPositions == null) {
                neighborNeighborPositions = new List<GridPosition>();
            } else {
                neighborNeighborPositions.Clear();
            }

            if (m_tempGripPositionArray == null) {
                m_tempGripPositionArray = new GridPosition[GridPosition.numHexNeighbors];
                for (int j = 0; j < m_tempGripPositionArray.Length; ++j) {
                    m_tempGripPositionArray[j] = new GridPosition();
                }
            }
            for (int i = 0; i < neighborPositions.Length; ++i) {
                board.GetNeighborIndices(neighborPositions[i], m_tempGripPositionArray);
                for (int j = 0; j < m_tempGripPositionArray.Length; ++j) {
                    if (false == m_neighbors.Contains (m_tempGripPositionArray [j]) &&
                        false == neighborNeighborPositions.Contains (m_tempGripPositionArray [j])) {
                        neighborNeighborPositions.Add (m_tempGripPositionArray [j]);
                    }
                }
            }
        }

        protected override IEnumerator PopAnimationSequence() {
            // Unprimed pops use the base animation and add popSfx only when the bubble was
            // dropped.
            if (!primed) {
                if (isDropped && popSfx != null) AudioManager.instance.PlaySoundEffect(popSfx);
                yield return StartCoroutine(base.PopAnimationSequence());
            } else {
                if (m_explodeSfx != null) AudioManager.instance.PlaySoundEffect(m_explodeSfx);
                // Spawn the effect.
				GameObject popEffect = PoolManager.GetInstance (m_explosionEffectPrefab);				
				// The effect is first centered on the bubble with an identity local transform. It
				// is then moved under board.bubbleContainer, keeping its world position, when the
				// bubble sits on the grid (row and col not -1) and was not dropped.
				popEffect.transform.parent = gameObject.transform;
                popEffect.transform.localPosition = Vector3.zero;
                popEffect.transform.localScale = Vector3.one;
                popEffect.transform.localRotation = Quaternion.identity;

                //If we're a bubble on the field, then grab its root
				if (row != -1 && col != -1 && !isDropped) {
					popEffect.transform.parent = board.bubbleContainer;
                }
                // Play the effect till it's over.
                ParticleSystem effectParticleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
                effectParticleSystem.Play(true);

                // Disable everything So it doesn't affect other bubbles
                collider2d.enabled = false;
                bubbleArt.SetActive(false);

                // Waits until this particle system stops playing, then returns the effect to the
                // pool.
                while (effectParticleSystem.isPlaying) {
                    yield return null;
                }

                PoolManager.PoolObject (popEffect);
            }
        }

        public void OnTurnEnd() {
            // The state alternates each turn end, and the setter also updates the animator.
            primed = !primed;
        }

        public override void Load(Dictionary<string, object> saveData) {
            base.Load(saveData);

            object boolObject = null;
            // Data without "primed" leaves the current state unchanged; a stored value must be a
            // boxed bool or the cast throws.
            if (saveData.TryGetValue(saveDataPrimedKey, out boolObject)) {
                primed = (bool)boolObject;
            }
        }

        public override Dictionary<string, object> GetSaveData() {
            var saveData = base.GetSaveData();
            // Adds the flag to the base data under the same key that Load reads.
            saveData[saveDataPrimedKey] = primed;
            return saveData;
        }

        protected override IEnumerator DropSequenceRoutine() {
            yield return base.DropSequenceRoutine();
        }
    }
}
