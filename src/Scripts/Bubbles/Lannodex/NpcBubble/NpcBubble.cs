/*
 * A multi-cell NPC bubble: several NpcBubbles share an npcId, and the one flagged as center shows
 * the NPC art loaded by NPCBubbleArt. Popping any piece finds the center, either itself or a
 * layer-0 neighbor cached by OnTurnStart, and pops each layer-0 bubble around that center.
 * Dropping flies the bubble to the matching item slot on the gameplay HUD while it shrinks. npcId
 * and the center flag are saved alongside the base data.
 */
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.Lannodex {
    public class NpcBubble : BaseBubble, IHandleTurnStart {
        [SerializeField]
        private GameObject m_bubbleArtPrefab;

        [SerializeField]
        private ColorGameObjectPair[] popEffectPrefabPairs;

        [SerializeField]
        private MivilinDatabase m_mivilinDatabase;

        const string npcKey = "npcId";
        public const string centerKey = "npcCenter";

        GridPosition[] neighbors;
        GridPosition[] centerNeighbors;

        [SerializeField]
        string m_npcId;
        public string npcId {
            get { return m_npcId; }
            set { 
                m_npcId = value;

                // The id is shown as text only in scenes whose lowercased name contains
                // "leveleditor"; elsewhere the text is cleared.
                bool isSceneEditor = SceneManager.GetActiveScene().name.ToLower().Contains ("leveleditor");

                if (isSceneEditor) {
                    m_levelEditorText.text = m_npcId;
                } else {
                    m_levelEditorText.text = string.Empty;
                }
            }
        }

        [SerializeField]
        TextMesh m_levelEditorText;

        bool m_isCenter;
        public bool isCenter {
            get { return m_isCenter; }
            set { 
                m_isCenter = value;

                // Only the center shows art, and it builds the NPC from npcId at this moment, so
                // npcId must be set first, as Load does.
                artPlacement.gameObject.SetActive(m_isCenter);
                if (m_isCenter) {
                    NPCBubbleArt npcBubbleArt = artPlacement.GetComponentInChildren<NPCBubbleArt>();
                    npcBubbleArt.SetNPC(npcId);
                }
            }
        }

        public override void OnSpawn() {
            SetArt(m_bubbleArtPrefab, artPlacement);

            base.OnSpawn();
        }

        public override bool isPoppable {
            get { return false; }
        }

		/// <summary>
		/// NPCs are the outline of bubbles.
		/// We're not going to mask them in a color.
		/// </summary>
		/// <value>The bubble color mask.</value>
		public override BubbleColorMask bubbleColorMask {
			// Always none; the setter logs and discards the value.
			get {
				return BubbleColorMask.none;
			} set {
				Debug.LogError("Food Bubble is ignoring bubbleColorMask " + value);
			}
		}

        public override Dictionary<string, object> GetSaveData() {
            var saveData = base.GetSaveData();
            saveData[npcKey] = npcId;
            saveData[centerKey] = isCenter;
            return saveData;
        }

        /// <summary>
        /// Returns null for null data, a missing key, a non-string value or an empty string, so
        /// callers only need a null check.
        /// </summary>
        public static string GetNpcId(Dictionary<string, object> bubbleData) {
            if (bubbleData == null) {
                LogIt.Error(typeof(NpcBubble).Name, "GetNpcId got a null bubbleData");
                return null;
            }

            object idObject = null;
            if (bubbleData.TryGetValue(npcKey, out idObject)) {
                var itemId = idObject as string;
                if (!string.IsNullOrEmpty(itemId)) {
                    return itemId;
                }
            }
            return null;
        }

        public override void Load(Dictionary<string, object> saveData) {
            base.Load(saveData);

            object idObject = null;
            if (saveData.TryGetValue(npcKey, out idObject)) {
                npcId = (string)idObject;
            } else {
                Debug.LogWarning("NpcBubble is missing item data. If this is an old bubble, please replace with one that has a mission item!");
            }

            object centerObj = null;
            if (saveData.TryGetValue(centerKey, out centerObj)) {
                isCenter = (bool)centerObj;
            } else {
                Debug.LogWarning("NpcBubble is saving wierd to level data.");
            }
        }

        void FindCenterAndPopNpcBubble() {
			NpcBubble center = null;
            if (isCenter) {
                center = this;
            } else {
                // The loop leaves center holding the last cell checked, so the check below still
                // rejects a non-center match when no neighbor is the center.
                for (int i = 0; i < neighbors.Length; ++i) {
                    center = board.GetCell(neighbors[i], 0) as NpcBubble;
                    if (center != null && center.isCenter) {
                        break;
                    }
                }
            }

            if (center == null || !center.isCenter) {
                LogIt.Error(typeof(NpcBubble).Name, "Can't find the center!");
                return;
            }

            // Once the center is popped or scheduled to pop, a later piece's Pop stops here.
            if (center.isPopped || center.isScheduledToPop) return;

            if (centerNeighbors == null) {
                centerNeighbors = new GridPosition[GridPosition.numHexNeighbors];
                for (var i = 0; i < centerNeighbors.Length; i++) {
                    centerNeighbors[i] = new GridPosition();
                }
            }

            // Pops whatever sits on layer 0 around the center, including the other pieces of the
            // same NPC.
            board.GetNeighborIndices(center.col, center.row, centerNeighbors);
            for (int i = 0; i < centerNeighbors.Length; ++i) {
                IBubble gridCell = board.GetCell (centerNeighbors [i], 0);
                if (gridCell != null) {
                    gridCell.Pop ();
                }
            }
        }

		public override void Pop() {
            base.Pop();
            // The center search runs only when base.Pop has left this bubble neither popped nor
            // scheduled to pop.
            if (!isScheduledToPop && !isPopped) {
                FindCenterAndPopNpcBubble();
			}
		}

		private bool IsNeighbor(IBubble bubble) {
			for (int i = 0; i < neighbors.Length; ++i) {
				if (neighbors[i].col == bubble.col && neighbors[i].row == bubble.row) return true;
			}
			return false;
        }

        public void OnTurnStart() {
            // FindCenterAndPopNpcBubble reads neighbors, so OnTurnStart must run before a
            // non-center piece is popped.
            if (neighbors == null) {
                neighbors = new GridPosition[GridPosition.numHexNeighbors];
                for (var i = 0; i < neighbors.Length; i++) {
                    neighbors[i] = new GridPosition();
                }
            }

            board.GetNeighborIndices(col, row, neighbors);
        }

        protected override IEnumerator DropSequenceRoutine() {
            Debug.LogWarning("ItemBubbles need to fly to the item objective hud. SMUR-1142.");
            gameObject.layer = (int)LayerName.BubbleInPlay;

            // simulate gravity
            float yAcceleration = 0f;

            float elapsedTime = 0f;
            var gameplayHud = FindObjectOfType<LannodexGameplayHud>();
            var targetTransform = gameplayHud.itemObjectiveHud.GetItemTransform(npcId);
            // With no HUD slot for this npcId, the base drop runs instead and this routine ends.
            if (targetTransform == null) {
                LogIt.Error("ItemBubble", "could not find a target for " + npcId);
                yield return StartCoroutine(base.DropSequenceRoutine());
                yield break;
            }
            // Scale shrinks linearly from 1.4 times to 0.3 times the scale at drop start over 1.25
            // seconds; at 0.625 seconds it is 0.85 times.
            Vector3 startScale = 1.4f * transform.localScale;
            Vector3 targetScale = 0.3f * (Vector3)transform.localScale;

            while (elapsedTime < 1.25f) {
                // yAcceleration accumulates gravity each frame as a vertical speed, and the bubble
                // is moved by twice that speed before being pulled toward the target.
                yAcceleration += Physics2D.gravity.y * Time.deltaTime;

                Vector3 newPosition = transform.position;
                newPosition.y += 2f * yAcceleration * Time.deltaTime;

                // The ease-in-expo t stays near 0 early, so gravity shapes the first part of the
                // flight and the pull toward the target takes over near the end.
                float t = Interpolate.EaseInExpo(0f, 1f, elapsedTime, 1.25f);

                transform.position = Vector3.Lerp(newPosition, targetTransform.position, t);

                t = Mathf.Clamp(elapsedTime / 1.25f, 0f, 1f);
                transform.localScale = Vector3.Lerp(startScale, targetScale, t);

                elapsedTime += Time.deltaTime;

                yield return null;
            }

            // Snaps onto the target because t may stop short of 1, then pops and reports the end
            // of the drop.
            transform.position = targetTransform.position;

            yield return null;

            yield return StartCoroutine(PopAnimationSequence());

            DispatchDropEndEvent();
        }
    }
}
