/*
 * Scrolls the placemat to the current mission's giver and finishes only when the pan's completion
 * callback runs.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class PanToMissionGiverAction : CollectionAction {

	public override void OnEnter()
	{
		base.OnEnter();

		string npcId = GetMissionGiverNpcId();
		if (string.IsNullOrEmpty(npcId)) {
			LogIt.Error("PanToMissionGiverAction", "null or empty npcId");
			Finish();
			return;
		}

		placematPresenter.PanTo(npcId, () => Finish());
		// Dragging is not turned back on here; FocusMissionGiverAction.OnExit calls
		// AllowScrollRectDragging.
		placematPresenter.DisableScrollRectDragging();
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

}
