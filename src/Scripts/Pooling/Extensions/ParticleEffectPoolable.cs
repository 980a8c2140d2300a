/*
 * Pooled wrapper for a child particle system. On spawn it clears the effect, resets it, and plays
 * it if the system is set to play on awake. Playing starts a coroutine that waits for the effect
 * to stop and then, if autoDestroy is set, returns the object to the pool or destroys it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class ParticleEffectPoolable : BasePoolable
    {
        public bool autoDestroy;

        public bool poolOnDestroy;

        private ParticleSystem m_particleSystem;

        /// <summary>
        /// Resolved from this object or its children on first use and cached once found.
        /// </summary>
        private ParticleSystem particleSystem
        {
            get
            {
                if (m_particleSystem == null)
                {
                    m_particleSystem = GetComponentInChildren<ParticleSystem>();
                }
                return m_particleSystem;
            }
        }
        
        public void Play (bool withChildren = true)
        {
            // play this particle effect
            particleSystem.Play(true);
            
            // then start poolin
            StartCoroutine(DestroyOnFinish());
        }
        
        private IEnumerator DestroyOnFinish()
        {
            while(particleSystem.isPlaying)
            {
                yield return null;
            }
            
            // Without autoDestroy, a finished effect stays where it is.
            if (autoDestroy)
            {
                // pool or destroy if necessary
                if (poolOnDestroy && prefab != null)
                {
                    PoolManager.PoolObject(this);
                }
                else
                {
                    Destroy(gameObject);
                }
            }

        }

        public override void OnSpawn ()
        {
            particleSystem.Clear();
            // Simulating zero time with restart sets the system back to its start state before any
            // replay.
            particleSystem.Simulate(0, true, true);

            if(particleSystem.main.playOnAwake)
            {
                Play(true);
            }
        }

        public override void OnDespawn ()
        {
            // stop this particle effect
            particleSystem.Stop();
        }
    }
}
