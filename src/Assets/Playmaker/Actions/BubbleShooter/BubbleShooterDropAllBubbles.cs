/*
 * PlayMaker action that calls the shooter's DropAllBubbles on entry and finishes in the same
 * frame.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterDropAllBubbles : BubbleShooterAction {

		#region MonoBehaviour Methods
	
		public override void OnEnter() {
			base.OnEnter();
			bubbleShooter.DropAllBubbles();
			Finish();
		}

		#endregion

	}

}
