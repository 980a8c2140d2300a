using UnityEngine;

namespace QuameVio.Lannodex
{
    using BubbleShooter;
    /// <summary>
    /// A bubble that shows the wood art when it spawns.
    /// </summary>
    public class WoodBubble : BaseBubble
    {
        [SerializeField]
        GameObject artPrefab;

        public override void OnSpawn()
        {
            // Art is set before base.OnSpawn runs, matching the other bubble types.
            SetArt(artPrefab, artPlacement);
            base.OnSpawn();
        }
    }
}
