using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Reuses spawned objects instead of instantiating them again: GetInstance takes an inactive instance of the
    /// prefab from its pool (or instantiates one) and spawns it; PoolObject despawns an instance and keeps it for
    /// later. Pooled objects live under a pool object of the scene, or of the whole game when they persist.
    /// </summary>
    public static class PoolManager
    {
        #region PRIVATE VARS
        private static readonly Dictionary<GameObject, Stack<GameObject>> s_pools = new Dictionary<GameObject, Stack<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> s_prefabOfInstance = new Dictionary<GameObject, GameObject>();
        private static Transform s_sceneRoot;
        private static Transform s_persistentRoot;
        #endregion

        #region PROPERTY
        /// <summary>True while the pool instantiates and spawns an object (the object spawns here, not in its Awake).</summary>
        public static bool isSpawning { get; private set; }
        #endregion

        #region PUBLIC FUNC
        public static GameObject GetInstance(GameObject prefab)
        {
            if (prefab == null)
            {
                LogIt.Error("PoolManager", "GetInstance was given a null prefab");
                return null;
            }

            GameObject instance = null;
            Stack<GameObject> pool;
            if (s_pools.TryGetValue(prefab, out pool))
            {
                while (pool.Count > 0 && instance == null)
                {
                    instance = pool.Pop();
                }
            }

            isSpawning = true;
            try
            {
                if (instance == null)
                {
                    instance = Object.Instantiate(prefab);
                }
                instance.transform.SetParent(null, false);
                instance.SetActive(true);
                s_prefabOfInstance[instance] = prefab;

                foreach (IPoolable poolable in instance.GetComponents<IPoolable>())
                {
                    poolable.prefab = prefab;
                    poolable.OnSpawn();
                }
            }
            finally
            {
                isSpawning = false;
            }
            return instance;
        }

        public static void PoolObject(IPoolable poolable)
        {
            if (poolable == null)
            {
                return;
            }
            PoolObject(poolable.gameObject);
        }

        public static void PoolObject(GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            bool persist = false;
            GameObject prefab;
            s_prefabOfInstance.TryGetValue(instance, out prefab);
            foreach (IPoolable poolable in instance.GetComponents<IPoolable>())
            {
                poolable.OnDespawn();
                persist |= poolable.shouldPersistInPool;
                if (prefab == null)
                {
                    prefab = poolable.prefab;
                }
            }

            if (prefab == null)
            {
                // Not made by the pool: nothing to give it back to.
                Object.Destroy(instance);
                return;
            }

            instance.SetActive(false);
            instance.transform.SetParent(GetRoot(persist), false);

            Stack<GameObject> pool;
            if (!s_pools.TryGetValue(prefab, out pool))
            {
                pool = new Stack<GameObject>();
                s_pools.Add(prefab, pool);
            }
            if (!pool.Contains(instance))
            {
                pool.Push(instance);
            }
        }
        #endregion

        #region PRIVATE FUNC
        private static Transform GetRoot(bool persist)
        {
            if (persist)
            {
                if (s_persistentRoot == null)
                {
                    s_persistentRoot = new GameObject("PoolManager (persistent)").transform;
                    Object.DontDestroyOnLoad(s_persistentRoot.gameObject);
                }
                return s_persistentRoot;
            }
            if (s_sceneRoot == null)
            {
                s_sceneRoot = new GameObject("PoolManager").transform;
            }
            return s_sceneRoot;
        }
        #endregion
    }
}
