/*
 * Waits for the launcher's BubbleLandedEvent while the state is active, then sends finishEvent, or
 * finishes when none is set.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterListenToBubbleLandedEvent : BubbleShooterAction {

		public FsmEvent finishEvent;

		public override void OnEnter() {
			base.OnEnter();
			bubbleShooter.bubbleLauncher.BubbleLandedEvent += OnBubbleLanded;
		}

		public override void OnExit() {
			bubbleShooter.bubbleLauncher.BubbleLandedEvent -= OnBubbleLanded;
			base.OnExit();
		}

		void OnBubbleLanded(IBubble bubble) {
			Fin();
		}

		/// <summary>
		/// A null finishEvent falls back to Finish, so the state's finished transition takes over.
		/// </summary>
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
