/*
 * Maps bubble type ids to prefabs through a dictionary built from the serialized list on the first
 * lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter {
	/// <summary>
	/// The prefab of each bubble type id (the ids of QuameVio.Lannodex.BubbleType).
	/// </summary>
	public class BubbleDatabase : ScriptableObject {
		[Serializable]
		public class BubblePrefab {
			public int bubbleType;
			public GameObject prefab;
		}

		[SerializeField]
		private BubblePrefab[] bubbles;

		private Dictionary<int, GameObject> m_prefabs;

		public GameObject GetBubblePrefab(int bubbleType) {
			if (m_prefabs == null) {
				m_prefabs = new Dictionary<int, GameObject>();
				// A repeated id keeps the later entry, and the list is not read again after this.
				foreach (BubblePrefab pair in bubbles) {
					m_prefabs[pair.bubbleType] = pair.prefab;
				}
			}

			GameObject prefab;
			if (!m_prefabs.TryGetValue(bubbleType, out prefab)) {
				// An unknown id logs an error and returns null.
				LogIt.Error("BubbleDatabase", "No bubble prefab for bubble type " + bubbleType);
			}
			return prefab;
		}
	}
}
