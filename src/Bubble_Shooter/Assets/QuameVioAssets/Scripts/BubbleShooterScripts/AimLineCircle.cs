/*
 * A pooled dot of the aim line that remembers how far along the path it currently sits.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class AimLineCircle : BasePoolable
    {
        public SpriteRenderer spriteRenderer;

        private float m_distanceFromOrigin;
        public float distanceFromOrigin
        {
            get { return m_distanceFromOrigin; }
            set { m_distanceFromOrigin = value; }
        }
    }
}
