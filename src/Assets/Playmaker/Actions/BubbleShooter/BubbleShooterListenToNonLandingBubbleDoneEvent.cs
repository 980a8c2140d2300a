/*
 * Waits until the last bubble shot, when it implements IDontLandOnBoard, reports isDone; a shot of
 * any other kind finishes the action at once.
 */
using UnityEngine;

using HutongGames.PlayMaker;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterListenToNonLandingBubbleDoneEvent : BubbleShooterAction {

		public FsmEvent finishEvent;

		public override void OnEnter() {
			base.OnEnter();

			IDontLandOnBoard bubble = bubbleShooter.bubbleLauncher.lastBubbleShot as IDontLandOnBoard;

			if (bubbleShooter.bubbleLauncher.lastBubbleShot == null) {
				Debug.LogError("what!");
			}

			// A shot that is not IDontLandOnBoard has nothing to wait for, so the action ends on
			// entry.
			if (bubble == null) {
				Finish();
			}

		}

		public override void OnExit() {
			base.OnExit();
		}

		public override void OnUpdate() {
			base.OnUpdate();
			// The last shot is read again each frame rather than kept from OnEnter.
			IDontLandOnBoard bubble = bubbleShooter.bubbleLauncher.lastBubbleShot as IDontLandOnBoard;
			if (bubble.isDone) {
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
