/*
 * Tells the placemat presenter which character gave the current mission, taking the giver id from
 * the current mission info, then finishes at once.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class MarkMissionGiverAction : CollectionAction {

	public override void OnEnter()
	{
		base.OnEnter();

		string npcId = GetMissionGiverNpcId();
		// A missing mission or an empty giver id skips the marking, but the action still finishes.
		if (!string.IsNullOrEmpty(npcId)) {
			MarkNpcAsMissionGiver (npcId);
		}
		Finish();
	}

	private void MarkNpcAsMissionGiver(string npcId) {
		placematPresenter.MarkAsHasGivenMission(npcId);
	}

	private string GetMissionGiverNpcId () {
		MissionInfo newMission = missionService.GetCurrentMissionInfo ();
		if (newMission == null) {
			LogIt.Error ("PanToMissionGiverAction", "null newMission");
			return null;
		}
		return newMission.missionGiverMivilinId;
	}
}

} // namespace QuameVio.Lannodex {
