/*
 * Opens the mission popup through the main mission HUD, then finishes when that HUD reports the
 * popup closed, unsubscribing first.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class FindMivilinPopupAction : CollectionAction {

	public override void OnEnter()
	{
		base.OnEnter();

		hud.mainMissionHud.HandleMissionHudClicked();
		hud.mainMissionHud.MissionPopupClosed += HandleCloseEvent;
	}

	void HandleCloseEvent() {
		hud.mainMissionHud.MissionPopupClosed -= HandleCloseEvent;
		Finish();
	}
}

}
