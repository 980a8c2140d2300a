/*
 * Plays a cinematic dialogue popup and finishes a short while after it ends. The dialogue id comes
 * from the mission just ending, or from m_forcedDialogueId when m_forceDialogueAction is set. A
 * missing mission or an empty forced id finishes at once. When the popup reports done,
 * HandleDoneEvent unsubscribes, closes the popup and starts WaitThenFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuameVio.Lannodex {

[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class DoDialogueAction : CollectionAction {
	/// <summary>
	/// When set, the mission lookup is skipped and m_forcedDialogueId is played instead.
	/// </summary>
	public bool m_forceDialogueAction;
	public string m_forcedDialogueId;

	CinematicPopup m_dialoguePopup;
	
	public override void OnEnter()
	{
		base.OnEnter();

		CinematicData cData;

		if (!m_forceDialogueAction) {
			MissionInfo mInfo = missionService.GetMissionJustEnding ();
			if (mInfo == null) {
				LogIt.Error ("DoDialogueAction", "Received null mInfo.");
				Finish ();
				return;
			}
			cData = cinematicDatabase.GetCinematicData (mInfo.dialogueIdOnComplete);
			// A missing cinematic is only logged; the popup still runs with a null cData.
			if (cData == null) {
				LogIt.Error("DoDialogueAction", "null cData for "+mInfo.dialogueIdOnComplete);
			}
		} else {
			if (string.IsNullOrEmpty (m_forcedDialogueId)) {
				LogIt.Error ("DoDialogueAction", "You have selected to force a dialog to happen but the dialog id is either null or empty.");
				Finish ();
				return;
			}
			cData = cinematicDatabase.GetCinematicData (m_forcedDialogueId);
			if (cData == null) {
				LogIt.Error ("DoDialogueAction", "null cData for m_forcedDialogueId " + m_forcedDialogueId);
			}
		}

		m_dialoguePopup = popupService.GetPopup<CinematicPopup>("CinematicPopup");
		m_dialoguePopup.DoneEvent += HandleDoneEvent;
		m_dialoguePopup.RunCinematic(cData);
		popupService.OpenPopup(m_dialoguePopup);
	}

	private void HandleDoneEvent() {
		m_dialoguePopup.DoneEvent -= HandleDoneEvent;
		popupService.ClosePopup(m_dialoguePopup);
		StartCoroutine(WaitThenFinish());
	}

	IEnumerator WaitThenFinish () {
		// This delay is to account for HandleMissionFinished, which involves
		// some stuff and doesn't happen immediately when the mission gets completed.
		yield return new WaitForSeconds(0.33f);
		Finish ();
	}

	/// <summary>
	/// Returns the current mission's unlocksMivilinId, or null when there is no current mission.
	/// </summary>
	private string GetMivilinId () {
		MissionInfo currentMission = missionService.GetCurrentMissionInfo ();
		if (currentMission == null) {
			LogIt.Error ("FindMivilinPopupAction", "Recieved null currentMission");
			return null;
		}
		return currentMission.unlocksMivilinId;
	}
}

}
