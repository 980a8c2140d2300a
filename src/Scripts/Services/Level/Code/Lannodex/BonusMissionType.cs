/*
 * Bonus mission kinds with fixed numbers: None 0, any-color and six per-color collections, super
 * ability use, and mission items 9.
 */
namespace QuameVio.Lannodex {
	public enum BonusMissionType {
		None = 0,
		CollectAnyColor = 1,
		CollectRedBubbles = 2,
		CollectBlueBubbles = 3,
		CollectGreenBubbles = 4,
		CollectOrangeBubbles = 5,
		CollectPurpleBubbles = 6,
		CollectYellowBubbles = 7,
		UseSuperAbility = 8,
		CollectMissionItems = 9
	}
}
