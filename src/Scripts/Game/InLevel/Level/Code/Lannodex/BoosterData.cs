/*
 * Serializable per-booster settings: its type, localization ids for name and description, and the
 * completed level number tied to unlocking.
 */
using UnityEngine;

namespace QuameVio.Lannodex {
	[System.Serializable]
	public struct BoosterData {
		public BoosterType boosterType;
		public string nameLocalizationId;
		public string descriptionLocalizationId;
		public int levelNumberCompletedToUnlock;
	}
}
