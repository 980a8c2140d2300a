/*
 * Triggers the shooter's loss and stays active until GameOverEvent reports didWin false; a win
 * report is ignored.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterLose : BubbleShooterAction {

		public override void OnEnter() {
			base.OnEnter();
			// Subscribed before Lose is called, so an event raised during that call is caught.
			bubbleShooter.GameOverEvent += OnGameOverEvent;
			bubbleShooter.Lose();
		}
		
		void OnGameOverEvent(bool didWin) {
			if (didWin == false) {
				Finish();
			}
		}
		
		public override void OnExit() {
			bubbleShooter.GameOverEvent -= OnGameOverEvent;
			base.OnExit();
		}
	}

}
