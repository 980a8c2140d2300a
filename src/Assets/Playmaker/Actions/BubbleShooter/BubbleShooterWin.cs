/*
 * Triggers the shooter's win and stays active until GameOverEvent reports didWin true; a loss
 * report is ignored and the handler is removed on exit.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterWin : BubbleShooterAction {

		public override void OnEnter() {
			base.OnEnter();
			bubbleShooter.GameOverEvent += OnGameOverEvent;
			bubbleShooter.Win();
		}
		
		void OnGameOverEvent(bool didWin) {
			if (didWin) {
				Finish();
			}
		}
		
		public override void OnExit() {
			bubbleShooter.GameOverEvent -= OnGameOverEvent;
			base.OnExit();
		}
	}

}
