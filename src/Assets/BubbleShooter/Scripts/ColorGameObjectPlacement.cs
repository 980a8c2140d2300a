/*
 * Serializable record of a bubble color mask, edited as a bitmask, with a GameObject and a
 * placement Transform. WildcardBubble builds its per-color art table from these records. Defaults
 * are mask 0 and nulls.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    [System.Serializable]
    public class ColorGameObjectPlacement
    {
        [BitMask(typeof(BubbleColorMask))]
        public BubbleColorMask color;
        public GameObject gameObject;
        public Transform placement;

        public ColorGameObjectPlacement()
        {
            color = 0;
            gameObject = null;
            placement = null;
        }

        public ColorGameObjectPlacement(BubbleColorMask color, GameObject gameObject, Transform placement)
        {
            this.color = color;
            this.gameObject = gameObject;
            this.placement = placement;
        }
    }
}
