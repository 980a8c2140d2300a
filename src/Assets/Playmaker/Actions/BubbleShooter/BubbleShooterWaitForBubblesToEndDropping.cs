/*
 * Waits for areBubblesDropping to be false, checking on entry and each update, then sends
 * finishEvent, or finishes when none is set.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterWaitForBubblesToEndDropping : BubbleShooterAction {

		public FsmEvent finishEvent;

		public override void OnEnter() {
			base.OnEnter();

			// The entry check passes in the same frame when nothing drops.
			if (bubbleShooter.areBubblesDropping == false) {
				Fin();
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();

			if (bubbleShooter.areBubblesDropping == false) {
				Fin();
			}
		}

		void Fin() {
			if (finishEvent != null) {
				Fsm.Event(finishEvent);
			} else {
				Finish();
			}
		}

	}

}
