/*
 * Shows the current mission's goals and start text in the new-mission popup and waits for the
 * player to close it or press play. Both paths accept the mission, unsubscribe both handlers,
 * close the popup and finish. The play path then also resets the input locker and asks the HUD to
 * start gameplay.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class NewMissionPopupAction : CollectionAction {
	NewMissionPopup m_newMissionPopup;
	MissionInfo m_missionInfo;

	public override void OnEnter()
	{
		base.OnEnter();

		m_newMissionPopup = popupService.GetPopup<NewMissionPopup>("NewMissionPopup");
		m_newMissionPopup.CloseEvent += HandleCloseEvent;
		m_newMissionPopup.PlayEvent += HandlePlayEvent;

		m_missionInfo = missionService.GetCurrentMissionInfo();
		if (m_missionInfo == null) {
			Debug.LogError ("NewMissionPopupAction could not find an available mission to show information about.");
			Finish();
			return;
		}

		// An empty giver id is only logged; the popup still opens.
		if (string.IsNullOrEmpty (m_missionInfo.missionGiverMivilinId)) {
			LogIt.Error ("NewMissionPopupAction", "Received null or empty missionGiverMivilinId in m_missionInfo");
		}

		MissionPopupData popupData = new MissionPopupData ();
		popupData.itemGoals = missionService.GetItemGoals(m_missionInfo.missionId);
		// missionStartBlurb is passed as the lookup key, and the popup receives the localized
		// text.
		popupData.localizedBlurb = QuameVio.Frameworks.Localization.Localization.GetText(m_missionInfo.missionStartBlurb);
		popupData.missionId = m_missionInfo.missionId;
		m_newMissionPopup.PopulateMissionData (popupData);
		popupService.OpenPopup(m_newMissionPopup);
	}

	private void HandleCloseEvent() {
		missionService.AcceptMission(m_missionInfo.missionId);
		m_newMissionPopup.CloseEvent -= HandleCloseEvent;
		m_newMissionPopup.PlayEvent -= HandlePlayEvent;
	
		popupService.ClosePopup(m_newMissionPopup);
		Finish();
	}

	private void HandlePlayEvent() {
		// Reusing the close handler means pressing play also accepts the mission before gameplay
		// is requested.
		HandleCloseEvent ();
		InputLocker.Reset ();
		hud.HandleGameplayRequested();
	}
}

} // namespace QuameVio.Lannodex {
