/*
 * Ends the shooter's turn and keeps the state active until TurnEndEvent fires; subscription
 * happens first and is removed on exit.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterTurnEnd : BubbleShooterAction {

		public override void OnEnter() {
			base.OnEnter();

			bubbleShooter.TurnEndEvent += OnTurnEnd;
			bubbleShooter.EndTurn();
		}
		
		void OnTurnEnd() {
			Finish();
		}
		
		public override void OnExit() {
			bubbleShooter.TurnEndEvent -= OnTurnEnd;
			base.OnExit();
		}
	}

}
