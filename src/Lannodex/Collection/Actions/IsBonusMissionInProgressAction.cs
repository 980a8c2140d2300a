/*
 * Branches on whether a bonus mission is in progress, logging the flag and firing yesEvent or
 * noEvent.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class IsBonusMissionInProgressAction : CollectionAction {
	public HutongGames.PlayMaker.FsmEvent yesEvent;
	public HutongGames.PlayMaker.FsmEvent noEvent;

	public override void OnEnter()
	{
		base.OnEnter();

		// Without the service the action logs and finishes without firing either event, so the
		// state takes no branch.
		if (bonusMissionService == null) {
			LogIt.Error ("IsBonusMissionInProgressAction", "Null bonusMissionService");
			Finish();
			return;
		}

		bool inProgress = bonusMissionService.missionIsInProgress;
		LogIt.Log("IsBonusMissionInProgressAction inProgress: "+inProgress);
		if (inProgress) {
			Fsm.Event(yesEvent);
		} else {
			Fsm.Event(noEvent);
		}
	}
}

} // namespace QuameVio.Lannodex {
