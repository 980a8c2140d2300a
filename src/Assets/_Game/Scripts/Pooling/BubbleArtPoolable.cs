/*
 * Pool member like BasePoolable, except that its persist flag is a plain auto-property, which
 * Unity does not serialize; its spawn and despawn hooks do nothing.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BubbleArtPoolable : MonoBehaviour, IPoolable
    {
        #region PROPERTY
        public bool shouldPersistInPool { get; set; }
        
        public GameObject prefab { get; set; }
        #endregion

        #region PROTECTED FUNC
        public virtual void OnSpawn() { }
        public virtual void OnDespawn() { }
        #endregion
    }
}
