/*
 * Finishes once the bubble queue's isAnimating is false, checked on entry and each update; it
 * sends no event of its own.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterWaitForQueueAnim : BubbleShooterAction {

		public override void OnEnter() {
			base.OnEnter();
			if (bubbleShooter.bubbleQueue.isAnimating == false) {
				Finish();
			}
		}

		public override void OnUpdate() {
			base.OnUpdate();
			if (bubbleShooter.bubbleQueue.isAnimating == false) {
				Finish();
			}
		}

	}

}
