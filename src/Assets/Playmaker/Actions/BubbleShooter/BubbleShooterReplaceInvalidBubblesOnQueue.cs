using UnityEngine;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterReplaceInvalidBubblesOnQueue : BubbleShooterAction {

		/// <summary>
		///  Called when the action is entered.
		/// </summary>
		public override void OnEnter() {
			base.OnEnter();
			// The call is synchronous, so the action finishes on the frame it enters.
			bubbleShooter.bubbleQueue.ReplaceInvalidBubblesOnQueue();
			Finish();
		}

	}

}
