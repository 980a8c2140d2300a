/*
 * Waits for the launcher's BubbleThrownEvent while the state is active, then sends finishEvent, or
 * finishes when none is set.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterListenToBubbleThrownEvent : BubbleShooterAction {

		public FsmEvent finishEvent;

		public override void OnEnter() {
			base.OnEnter();
			bubbleShooter.bubbleLauncher.BubbleThrownEvent += OnBubbleThrown;
		}

		/// <summary>
		/// Unsubscribing on exit keeps later throws from reaching an action that is no longer
		/// running.
		/// </summary>
		public override void OnExit() {
			bubbleShooter.bubbleLauncher.BubbleThrownEvent -= OnBubbleThrown;
			base.OnExit();
		}

		void OnBubbleThrown(IBubble bubble) {
			Fin();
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
