/*
 * Serializable pairing of a bubble color mask, edited as a bitmask, with a GameObject; the
 * defaults are mask 0 and no object.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    [System.Serializable]
    public class ColorGameObjectPair
    {
        [BitMask(typeof(BubbleColorMask))]
        public BubbleColorMask color;
        public GameObject gameObject;

        public ColorGameObjectPair()
        {
            color = 0;
            gameObject = null;
        }

        public ColorGameObjectPair(BubbleColorMask color, GameObject gameObject)
        {
            this.color = color;
            this.gameObject = gameObject;
        }
    }
}
