/*
 * Polls IsGameWon on entry and every update; once a win is reported it sends finishEvent, or
 * finishes when none is set.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterListenToGameWonEvent : BubbleShooterAction {
		public FsmEvent finishEvent;

		/// <summary>
		/// The entry check handles a win that already holds without waiting a frame.
		/// </summary>
		public override void OnEnter() {
			base.OnEnter();
			if (bubbleShooter.IsGameWon()) {
				Fin();
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();
			if (bubbleShooter.IsGameWon()) {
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
