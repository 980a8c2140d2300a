/*
 * Base component for pooled objects. It stores the prefab the object came from and a persist flag
 * that can be edited in the inspector, and it offers empty spawn and despawn hooks for subclasses
 * to override.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BasePoolable : MonoBehaviour, IPoolable
    {
        #region PRIVATE VAR
        [SerializeField]
        private bool m_shouldPersistInPool;
        #endregion
        
        #region PROPERTY
        public bool shouldPersistInPool
        {
            get { return m_shouldPersistInPool; }
            set { m_shouldPersistInPool = value; }
        }
        
        public GameObject prefab { get; set; }
        #endregion

        #region PROTECTED FUNC
        public virtual void OnSpawn() { }
        public virtual void OnDespawn() { }

        #endregion
    }
}
