/*
 * Branches a PlayMaker state on whether the mission service reports more missions, firing yesEvent
 * when it does and noEvent otherwise.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class HasNextMissionAction : CollectionAction {
	public HutongGames.PlayMaker.FsmEvent yesEvent;
	public HutongGames.PlayMaker.FsmEvent noEvent;

	public override void OnEnter()
	{
		base.OnEnter();

		if (missionService.HasMoreMissions()) {
			Fsm.Event(yesEvent);
		} else {
			Fsm.Event(noEvent);
		}
	}
}

} // namespace QuameVio.Lannodex {
