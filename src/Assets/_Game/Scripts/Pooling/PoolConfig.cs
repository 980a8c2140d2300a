/*
 * Holds a single setting: whether an object should persist in its pool.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class PoolConfig
    {
        #region PUBLIC VARS
        public bool shouldPersistInPool;
        #endregion
    }
}
