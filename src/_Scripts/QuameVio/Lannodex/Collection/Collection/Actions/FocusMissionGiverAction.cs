/*
 * Shows the current mission giver in focus and finishes when the presenter's display callback
 * runs. OnExit returns the giver to the placemat and re-enables scroll dragging, undoing the lock
 * that PanToMissionGiverAction sets.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class FocusMissionGiverAction : CollectionAction {
	/// <summary>
	/// Kept so that OnExit returns the same character that OnEnter displayed.
	/// </summary>
	private string m_npcId;

	public override void OnEnter()
	{
		base.OnEnter();

		m_npcId = GetMissionGiverNpcId();
		if (string.IsNullOrEmpty(m_npcId)) {
			LogIt.Error("PanToMissionGiverAction", "null or empty npcId");
			Finish();
			return;
		}
		DisplayNpcAsMissionGiver(m_npcId);
	}

	private void DisplayNpcAsMissionGiver(string npcId) {
		placematPresenter.DisplayAsMissionGiver(npcId, () => Finish());
	}

	public override void OnExit() {
		placematPresenter.ReturnMissionGiverToPlacemat(m_npcId);
		placematPresenter.AllowScrollRectDragging();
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
