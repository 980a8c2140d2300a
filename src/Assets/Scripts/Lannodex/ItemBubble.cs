/*
 * The bubble shows a mission item sprite, cannot be popped directly and has no color. When
 * dropped, it flies to the matching slot in the gameplay HUD's item objective display instead of
 * falling normally. The item id is saved under "item", and loading it also reloads the sprite from
 * Resources and scales it to fit. If the HUD has no slot for the item, the base drop sequence runs
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class ItemBubble : BaseBubble
    {
        [SerializeField]
        private GameObject m_bubbleArtPrefab;
        [SerializeField]
        private SpriteRenderer m_missionObjectiveItem;
        [SerializeField]
        private ColorGameObjectPair[] popEffectPrefabPairs;
        [SerializeField]
        private AudioClip m_collectedSfx = null;

        private string m_item;
        /// <summary>
        /// This is the size, in local units, that the item sprite's larger side is scaled to fit.
        /// </summary>
        [SerializeField]
        private float m_itemSpriteSize = 0.75f;

        public string item
        {
            get
            {
                return m_item;
            }
            set
            {
                m_item = value;
                // The sprite is loaded each time the item is set; a null sprite clears the
                // renderer and leaves the scale unchanged.
                var sprite = GetSprite(m_item);
                m_missionObjectiveItem.sprite = sprite;
                if (sprite != null) {
                    // A uniform scale fits the larger side into m_itemSpriteSize; a 1.5 × 0.75
                    // sprite with size 0.75 gets min(0.5, 1) = 0.5.
                    float scale = Mathf.Min(m_itemSpriteSize / sprite.bounds.size.x, m_itemSpriteSize / sprite.bounds.size.y);
                    m_missionObjectiveItem.transform.localScale = new Vector3(scale, scale, scale);
                }
            }
        }

        private Sprite GetSprite(string spriteName)
        {
            // Resources.Load returns null when no sprite exists under MissionItemSprites with that
            // name.
            var sprite = Resources.Load<Sprite>("MissionItemSprites/" + spriteName);
            return sprite;
        }

        public override void OnSpawn()
        {
            SetArt(m_bubbleArtPrefab, artPlacement);
            base.OnSpawn();
        }

        public override bool isPoppable
        {
            get
            {
                return false;
            }
        }

        public override BubbleColorMask bubbleColorMask
        {
            get
            {
                return BubbleColorMask.none;
            }

            set
            {
                // Assigning a color only logs an error, and the getter keeps returning none.
                Debug.LogError("Food Bubble is ignoring bubbleColorMask " + value);
            }
        }

        public override Dictionary<string, object> GetSaveData()
        {
            var saveData = base.GetSaveData();
            // Assigning through the indexer overwrites any existing key instead of throwing.
            saveData["item"] = item;
            return saveData;
        }

        public override void Load(Dictionary<string, object> saveData)
        {
            base.Load(saveData);

            object obj = null;
            // A missing key keeps the current item and only logs a warning.
            if (saveData.TryGetValue("item", out obj))
            {
                item = (string)obj;
            }
            else
            {
                Debug.LogWarning("Food bubble is missing item data. If this is an old bubble, please replace with one that has a mission item!");
            }
        }

        /// <summary>
        /// This reads the item id straight from save data, without needing a bubble instance; a
        /// missing or empty id gives null.
        /// </summary>
        public static string GetItemId(Dictionary<string, object> bubbleData) {
            string item = null;
            if (bubbleData.TryGetValue("item", out object val))
            {
                item = (string)val;
                if (!string.IsNullOrEmpty(item))
                {
                    return item;
                }
            }

            return null;
        }

        protected override IEnumerator DropSequenceRoutine()
        {
            Debug.LogWarning("ItemBubbles need to fly to the item objective hud. SMUR-1142.");
            gameObject.layer = (int)LayerName.BubbleInPlay;

            var yAcceleration = 0f;
            var elapsedTime = 0f;

            //Start animation

            var gameplayHud = FindObjectOfType<LannodexGameplayHud>();

            var targetTransform = gameplayHud.itemObjectiveHud.GetItemTransform(item);
            if (targetTransform == null)
            {
                LogIt.Error("ItemBubble", "could not find a target for " + item);
                yield return StartCoroutine(base.DropSequenceRoutine());
                yield break;
            }

            // The scale shrinks from 1.4× to 0.9× the current scale over the 1.25-second flight.
            var startScale = (1.4f * transform.localScale);
            var targetScale = (0.9f * transform.localScale);
            while (elapsedTime < 1.25f)
            {
                // Gravity builds a downward speed that pulls the bubble lower each frame, while
                // the factor from Interpolate.EaseInExpo over the same 1.25 seconds blends the
                // position toward the HUD target.
                yAcceleration += (Physics2D.gravity.y * Time.deltaTime);
                var newPosition = transform.position;
                newPosition.y += 2f * yAcceleration * Time.deltaTime;

                var t = Interpolate.EaseInExpo(0f, 1f, elapsedTime, 1.25f);

                transform.position = Vector3.Lerp(newPosition, targetTransform.position, t);

                t = Mathf.Clamp(elapsedTime / 1.25f, 0f, 1f);
                transform.localScale = Vector3.Lerp(startScale, targetScale, t);

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // The bubble snaps exactly onto the target, because the loop can end before the blend
            // factor reaches 1.
            transform.position = targetTransform.position;

            yield return null;

            if (m_collectedSfx != null)
            {
                AudioManager.instance.PlaySoundEffect(m_collectedSfx);
            }

            // The pop animation plays at the HUD, and the drop end event is sent only after it
            // finishes.
            yield return StartCoroutine(PopAnimationSequence());
            DispatchDropEndEvent();
        }
    }
}
