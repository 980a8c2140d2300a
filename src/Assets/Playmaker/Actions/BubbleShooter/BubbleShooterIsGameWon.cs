/*
 * Branch action that fires yesEvent if the shooter reports a win and noEvent otherwise, so the
 * chosen transition ends the state.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterIsGameWon : BubbleShooterAction {

		public HutongGames.PlayMaker.FsmEvent yesEvent;
		public HutongGames.PlayMaker.FsmEvent noEvent;

		/// <summary>
		///  Called when the action is entered.
		/// </summary>
		public override void OnEnter() {
			base.OnEnter();
			if (bubbleShooter.IsGameWon()) {
				Fsm.Event(yesEvent);
			}
			else {
				Fsm.Event(noEvent);
			}
		}

	}

}
