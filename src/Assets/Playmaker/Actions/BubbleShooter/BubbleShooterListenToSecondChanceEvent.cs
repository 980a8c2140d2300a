/*
 * Holds the state until the shooter raises SecondChanceEvent, then sends finishEvent, or finishes
 * when none is set.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterListenToSecondChanceEvent : BubbleShooterAction {

		public FsmEvent finishEvent;

		public override void OnEnter() {
			base.OnEnter();
			bubbleShooter.SecondChanceEvent += HandleSecondChanceEvent;
		}

		void HandleSecondChanceEvent() {
			Fin();
		}

		/// <summary>
		/// Unsubscribing on exit stops a later second chance from reaching an action that is no
		/// longer running.
		/// </summary>
		public override void OnExit() {
			bubbleShooter.SecondChanceEvent -= HandleSecondChanceEvent;
			base.OnExit();
		}

		void Fin() {
			if (finishEvent != null) {
				Fsm.Event(finishEvent);
			}
			else {
				Finish();
			}

		}

	}

}
