/*
 * A bubble that takes on the single color of any bubble touching it before activation. It swaps
 * its art for the art set for that color and plays a change effect and sound. Art and effect
 * prefabs are configured as color-keyed arrays and turned into dictionaries on first use. Its pop
 * animation hides the art and waits for the particle effect to finish before pooling it. Spawning
 * resets its color to none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class WildcardBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        [SerializeField]
        private ColorGameObjectPlacement[] artPrefabPairs;
        private Dictionary<BubbleColorMask, ColorGameObjectPlacement> m_artPrefabs;
        private Dictionary<BubbleColorMask, ColorGameObjectPlacement> artPrefabs
        {
            get
            {
                // Built once from artPrefabPairs; two entries with the same color make
                // Dictionary.Add throw.
                if (m_artPrefabs == null)
                {
                    m_artPrefabs = new Dictionary<BubbleColorMask, ColorGameObjectPlacement>();
                    foreach (ColorGameObjectPlacement pair in artPrefabPairs)
                    {
                        m_artPrefabs.Add(pair.color, pair);
                    }
                }

                return m_artPrefabs;
            }
        }

        [SerializeField]
        private AudioClip transformSfx;

        [SerializeField]
        private ColorGameObjectPair[] changeColorEffectPrefabPairs;
        private Dictionary<BubbleColorMask, GameObject> m_changeColorEffectPrefabs;

        private Dictionary<BubbleColorMask, GameObject> changeColorEffectPrefabs
        {
            get
            {
                if(m_changeColorEffectPrefabs == null)
                {
                    m_changeColorEffectPrefabs = new Dictionary<BubbleColorMask, GameObject>();
                    foreach (ColorGameObjectPair pair in changeColorEffectPrefabPairs)
                    {
                        m_changeColorEffectPrefabs.Add(pair.color, pair.gameObject);
                    }
                }

                return m_changeColorEffectPrefabs;
            }
        }

        public override BubbleColorMask bubbleColorMask
        {
            get
            {
                return m_bubbleColorMask;
            }
            set
            {
                BubbleColorMask previousColor = m_bubbleColorMask;
                m_bubbleColorMask = value;
                // Art is rebuilt when the color changes or when no art exists yet. The dictionary
                // must hold an entry for the new color, including 0 because OnSpawn sets that, or
                // the lookup throws.
                if (bubbleArt == null || previousColor != m_bubbleColorMask)
                {
                    SetArt(artPrefabs[m_bubbleColorMask].gameObject, artPrefabs[m_bubbleColorMask].placement);
                }
            }
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if(!isPoppable)
            {
                return;
            }

            // A colorless bubble, or one carrying several colors, leaves the wildcard unchanged.
            if (bubble.bubbleColorMask == 0 || bubble.bubbleColorMask.HasMultipleColors())
            {
                return;
            }

            bubbleColorMask = bubble.bubbleColorMask;

            // The effect and sound play only when an effect prefab is set for the adopted color;
            // the color change itself happens either way.
            if(changeColorEffectPrefabs.ContainsKey(bubbleColorMask))
            {
                GameObject effectPrefab = changeColorEffectPrefabs[bubbleColorMask];
                if(effectPrefab)
                {
                    // The effect is instantiated rather than pooled and is parented to this
                    // bubble, so it moves with it.
                    GameObject scratchEffect = Instantiate(effectPrefab);
                    scratchEffect.transform.parent = gameObject.transform;
                    scratchEffect.transform.localPosition = Vector3.zero;
                    scratchEffect.transform.localScale = Vector3.one;
                    scratchEffect.transform.localRotation = Quaternion.identity;

                    ParticleSystem particleSystem = scratchEffect.GetComponentInChildren<ParticleSystem>();
                    particleSystem.Play(true);
                    AudioManager.instance.PlaySoundEffect(transformSfx);
                }
            }
        }

        protected override IEnumerator PopAnimationSequence()
        {
            // Without a pop effect the sequence ends at once, and the art and collider stay as
            // they are.
            if(popEffectPrefab == null)
            {
                yield break;
            }

            // Displays the pop effect
            GameObject popEffect = PoolManager.GetInstance(popEffectPrefab);
            popEffect.transform.parent = gameObject.transform;
            popEffect.transform.localPosition = Vector3.zero;
            popEffect.transform.localScale = Vector3.one;
            popEffect.transform.localRotation = Quaternion.identity;

            // While the bubble is still placed on the grid, the effect is moved under the board
            // container so it stays where the bubble was.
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

        public override void OnSpawn()
        {
            // Resetting before base spawning also rebuilds the art for color 0 when a rebuild is
            // needed.
            bubbleColorMask = 0;    // Reset the color
            base.OnSpawn();
        }
    }
}
