using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class IsThereDialogueAction : CollectionAction {
	public HutongGames.PlayMaker.FsmEvent yesEvent;
	public HutongGames.PlayMaker.FsmEvent noEvent;
	
	/// <summary>
	/// yesEvent fires only when three things hold: the mission just ending has a completion
	/// dialogue, the NPC it unlocks is still the one not yet awarded, and the cinematic exists.
	/// Every other path, each null included, sends noEvent.
	/// </summary>
	public override void OnEnter()
	{
		base.OnEnter();

		bool hasDialogueToShow = false;

		// These error checks are tedious but I need them to narrow down a NPE.

		// If the mission just ended...
		if (missionService == null) {
			LogIt.Error ("IsThereDialogueAction", "null missionService");
		} else {
			MissionInfo mInfo = missionService.GetMissionJustEnding ();
			if (mInfo != null && !string.IsNullOrEmpty(mInfo.dialogueIdOnComplete)) {
				// And if the player hasn't seen the dialogue for it yet...
				string missionNpcId = mInfo.unlocksMivilinId;
				if (saveService == null) {
					LogIt.Error ("IsThereDialogueAction", "null saveService");
				} else if (saveService.playerData == null) {
					LogIt.Error ("IsThereDialogueAction", "null playerData");
				} else if (cinematicDatabase == null) {
					LogIt.Error ("IsThereDialogueAction", "null cinematicDatabase");
				} else {
					string currentNpcNotYetAwarded = saveService.playerData.missionNpcNotYetAwarded;
					// The dialogue is tied to the pending award, so it shows only while that NPC
					// has not yet been awarded.
					if (!string.IsNullOrEmpty (currentNpcNotYetAwarded) && currentNpcNotYetAwarded == missionNpcId) {
						// Proceed only if the cinematic data exists
						CinematicData cData = cinematicDatabase.GetCinematicData (mInfo.dialogueIdOnComplete);
						hasDialogueToShow = (cData != null);
					}
				}
			} else if (mInfo != null && string.IsNullOrEmpty (mInfo.dialogueIdOnComplete)) {
				LogIt.Error ("IsThereDialogueAction", "Null or empty dialogueIdOnComplete");
			}
		}
			
		if (hasDialogueToShow) {
			Fsm.Event(yesEvent);
		} else {
			Fsm.Event(noEvent);
		}
	}
}

}
