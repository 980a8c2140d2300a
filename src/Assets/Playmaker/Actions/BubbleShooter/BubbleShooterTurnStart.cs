/*
 * Starts the shooter's turn and keeps the state active until TurnStartEvent fires; subscription
 * happens first and is removed on exit.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterTurnStart : BubbleShooterAction {

		public override void OnEnter() {
			base.OnEnter();

			bubbleShooter.TurnStartEvent += OnTurnStart;
			bubbleShooter.StartTurn();
		}
		
		void OnTurnStart() {
			Finish();
		}
		
		public override void OnExit() {
			bubbleShooter.TurnStartEvent -= OnTurnStart;
			base.OnExit();
		}
	}

}
