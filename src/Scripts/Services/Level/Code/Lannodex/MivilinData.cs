/*
 * Serializable entry with an id, display name, a completed-level requirement, and a flag to ignore
 * that requirement.
 */
using UnityEngine;

namespace QuameVio.Lannodex {
	[System.Serializable]
	public struct MivilinData {
		public string mivilinId;

		public string prettyName;

		public int requiredLevelNumberCompleted;
		public bool ignoreRequiredLevel;
	} // MivilinData struct
} // QuameVio.Lannodex namespace
