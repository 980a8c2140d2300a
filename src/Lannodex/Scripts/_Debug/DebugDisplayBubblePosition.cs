/*
 * Each frame writes a bubble's column and row into a text mesh, for example "(3, 7)", whenever
 * both references are set.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class DebugDisplayBubblePosition : MonoBehaviour
    {
        public BaseBubble bubble;
        public TextMesh text;

        void Update()
        {
            if (bubble != null && text != null)
            {
                text.text = "(" + bubble.col + ", " + bubble.row + ")";
            }
        }
    }
}
