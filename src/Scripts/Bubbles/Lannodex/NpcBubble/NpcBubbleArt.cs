/*
 * Loads and shows NPC art by id. Awake builds an id-to-ArtData table from the serialized list.
 * SetNPC picks the entry for the id, or else the "default" entry. It then loads that entry's
 * prefab from Resources asynchronously and instantiates it as a child at this object's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Lannodex {
    public class NPCBubbleArt : MonoBehaviour {
        [SerializeField]
        private ArtData[] m_artPrefabs;

        Dictionary<string, ArtData> m_artTable;

        void Awake() {
            // A repeated id overwrites the earlier entry, so the last one in the array wins.
            m_artTable = new Dictionary<string, ArtData>(m_artPrefabs.Length);
            for (int i = 0; i < m_artPrefabs.Length; ++i) {
                m_artTable[m_artPrefabs[i].id] = m_artPrefabs[i];
            }
        }

        public void SetNPC(string npcId) {
            ArtData data = null;
            if (!m_artTable.TryGetValue(npcId, out data) && !m_artTable.TryGetValue("default", out data)) {
                LogIt.ErrorFormat("NPCBubbleArt", "{0} missing ArtData and no \"default\" data set", npcId);
                return;
            }
            // An empty path is logged, but loading still goes ahead.
            if (string.IsNullOrEmpty(data.resourcePath)) {
                LogIt.ErrorFormat("NPCBubbleArt", "{0} missing resourcePath", npcId);
            }

            // The load runs on the shared CoroutineRunner when one exists, otherwise on this
            // component.
            if (CoroutineRunner.Instance != null) {
                CoroutineRunner.Instance.StartCoroutine(LoadNPC(data));
            } else {
                StartCoroutine(LoadNPC(data));
            }
        }

        IEnumerator LoadNPC(ArtData data) {
            ResourceRequest request = Resources.LoadAsync<GameObject>(data.resourcePath);
            yield return request;
            // One extra frame passes after the request completes before the asset is read.
            yield return null;

            GameObject prefab = request.asset as GameObject;

            if (prefab == null) {
                LogIt.ErrorFormat("NPCBubbleArt", "Cannot load {0} from Resources", data.resourcePath);
                yield break;
            }

            // Each call adds a new child, and earlier instances stay in place.
            Instantiate(prefab, transform.position, Quaternion.identity, transform);
        }

        [System.Serializable]
        public class ArtData {
            public string id;
            public string resourcePath;
        }
    }
}
