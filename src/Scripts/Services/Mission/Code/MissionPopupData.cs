/*
 * Bundles a mission id, localized blurb text and the mission's item goals.
 */
namespace QuameVio.Lannodex {
	public struct MissionPopupData {
		public string missionId;
		public string localizedBlurb;

		public ItemGoal[] itemGoals;
	}
}
