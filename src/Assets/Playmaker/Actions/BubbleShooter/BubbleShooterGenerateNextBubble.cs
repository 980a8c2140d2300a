/*
 * PlayMaker action that asks the bubble queue for its next bubble on entry, logs when that fails,
 * and finishes in the same frame.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterGenerateNextBubble : BubbleShooterAction {

		public bool playAnimation = true;

		#region MonoBehaviour Methods
	
		public override void OnEnter() {
			base.OnEnter();
			if (bubbleShooter.bubbleQueue.GenerateNextBubble(playAnimation)) {
				// Without the animation the queue is repositioned here at once.
				if (playAnimation == false) {
					bubbleShooter.bubbleQueue.Reposition();
				}
			} else {
				Debug.Log("BubbleQueue failed to generate next bubble.");
			}
			Finish();
		}

		#endregion
	
	}

}
