/*
 * Waits for the shooter's isJiggling flag to clear, checking on entry and each update, then sends
 * finishEvent or finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterWaitForJiggleToEnd : BubbleShooterAction {

		public FsmEvent finishEvent;

		public override void OnEnter() {
			base.OnEnter();

			// The entry check passes in the same frame when nothing jiggles.
			if (bubbleShooter.isJiggling == false) {
				Fin();
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();

			if (bubbleShooter.isJiggling == false) {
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
