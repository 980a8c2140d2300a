/*
 * Bubble with no behavior beyond its base class; on spawn it runs base setup and then attaches its
 * art prefab.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class UnsupportedBubble : BaseBubble
    {
        public GameObject artPrefab;

        public virtual bool isLayer { get { return false; } }

        public override void OnSpawn()
        {
            base.OnSpawn();

            SetArt(artPrefab, artPlacement);
        }
    }
}
