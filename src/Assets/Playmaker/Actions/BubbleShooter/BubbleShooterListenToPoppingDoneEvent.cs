/*
 * Waits for the shooter's areBubblesPopping flag to clear, checking on entry and each update, then
 * sends finishEvent or finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterListenToPoppingDoneEvent : BubbleShooterAction {
		public FsmEvent finishEvent;

		public override void OnEnter() {
			base.OnEnter();
			// The entry check lets the state pass in the same frame when nothing is popping.
			if (bubbleShooter.areBubblesPopping == false) {
				Fin();
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();
			if (bubbleShooter.areBubblesPopping == false) {
				Fin();
			}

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
