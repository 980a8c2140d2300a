/*
 * As a PlayMaker state action, marks the current mission complete through the mission service and
 * finishes in the same frame.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class CompleteMissionAction : CollectionAction {

	public override void OnEnter()
   {
       base.OnEnter();
       missionService.CompleteCurrentMission();
       Finish();
   }
}

} // namespace QuameVio.Lannodex {
