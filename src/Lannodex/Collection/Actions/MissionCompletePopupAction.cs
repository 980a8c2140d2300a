/*
 * Shows the mission-complete popup for the current mission and holds the state until the popup
 * closes. OnEnter fetches the popup, subscribes to its close event and fills it with the current
 * mission info. HandleCloseEvent unsubscribes, closes the popup and finishes.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class MissionCompletePopupAction : CollectionAction {
	MissionCompletePopup m_missionCompletePopup;
	MissionInfo m_missionInfo;
	
	public override void OnEnter()
	{
		base.OnEnter ();

		m_missionCompletePopup = popupService.GetPopup<MissionCompletePopup>("MissionCompletePopup");
		m_missionCompletePopup.CloseEvent += HandleCloseEvent;

		m_missionInfo = missionService.GetCurrentMissionInfo();
		// With no current mission the popup is never opened and the action ends at once.
		if (m_missionInfo == null) {
			Debug.LogError ("MissionCompletePopupAction could not find a current mission to show information about.");
			Finish();
			return;
		}
		m_missionCompletePopup.missionInfo = m_missionInfo;
		popupService.OpenPopup(m_missionCompletePopup);
	}

	private void HandleCloseEvent() {
		m_missionCompletePopup.CloseEvent -= HandleCloseEvent;
		popupService.ClosePopup(m_missionCompletePopup);

		Finish();
	}
}

} // namespace QuameVio.Lannodex {
