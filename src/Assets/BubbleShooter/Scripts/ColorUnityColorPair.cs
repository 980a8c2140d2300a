/*
 * Serializable pairing of a bubble color mask, edited as a bitmask in the inspector, with a Unity
 * Color; the parameterless constructor gives mask 0 and black.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    [System.Serializable]
    public class ColorUnityColorPair
    {
        [BitMask(typeof(BubbleColorMask))]
        public BubbleColorMask m_colorMask;
        public Color m_unityColor;

        public ColorUnityColorPair()
        {
            m_colorMask = 0;
            m_unityColor = Color.black;
        }

        public ColorUnityColorPair(BubbleColorMask colorMask, Color color)
        {
            this.m_colorMask = colorMask;
            this.m_unityColor = color;
        }
    }
}
