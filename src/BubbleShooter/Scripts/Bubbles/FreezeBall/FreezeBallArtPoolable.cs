/*
 * Freeze ball art that exposes its serialized effect object read-only; FreezeBallBubble reads it
 * on spawn, hides it, and shows it partway through the cast animation.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex {
    public class FreezeBallArtPoolable : BubbleArtPoolable {
        [SerializeField]
        private GameObject m_freezeBubbleEffect;

        public GameObject FreezeBubbleEffect {
            get { return m_freezeBubbleEffect; }
        }
    }
}
