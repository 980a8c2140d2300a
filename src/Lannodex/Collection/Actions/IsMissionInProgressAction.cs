/*
 * Branches a PlayMaker state on the mission service's in-progress flag, firing yesEvent when a
 * mission is running and noEvent otherwise.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class IsMissionInProgressAction : CollectionAction {
	public HutongGames.PlayMaker.FsmEvent yesEvent;
	public HutongGames.PlayMaker.FsmEvent noEvent;

	public override void OnEnter()
	{
		base.OnEnter();

		if (missionService.missionIsInProgress) {
			Fsm.Event(yesEvent);
		} else {
			Fsm.Event(noEvent);
		}
	}
}

}
