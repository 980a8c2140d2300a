/*
 * Branches a PlayMaker state on the bonus mission service's current-mission-complete flag, firing
 * yesEvent when it is set and noEvent otherwise.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class IsBonusMissionCompleteAction : CollectionAction {
	public HutongGames.PlayMaker.FsmEvent yesEvent;
	public HutongGames.PlayMaker.FsmEvent noEvent;

	public override void OnEnter()
	{
		base.OnEnter();

		if (bonusMissionService.currentMissionIsComplete) {
			Fsm.Event(yesEvent);
		} else {
			Fsm.Event(noEvent);
		}
	}
}

}
