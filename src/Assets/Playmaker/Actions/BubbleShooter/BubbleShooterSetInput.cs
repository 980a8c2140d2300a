/*
 * Sets the shooter's inputEnabled from an FSM bool; enabling waits 0.2 seconds through
 * CoroutineRunner when one exists, while disabling applies at once.
 */
using UnityEngine;
using System.Collections;

namespace QuameVio.BubbleShooter {

	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterSetInput : BubbleShooterAction {

		public HutongGames.PlayMaker.FsmBool enable = true;

		#region MonoBehaviour Methods
	
		public override void OnEnter() {
			base.OnEnter();

			// Without a CoroutineRunner instance, enabling happens immediately too.
			if (enable.Value && CoroutineRunner.Instance != null) {
				CoroutineRunner.Instance.StartCoroutine(WaitThenSetInput());
			}
			else {
				SetInput();
			}
		}

		IEnumerator WaitThenSetInput() {
			yield return new WaitForSeconds(0.2f);
			SetInput();
		}

		void SetInput() {
			if (bubbleShooter != null && enable != null) {
				bubbleShooter.inputEnabled = enable.Value;
			}

			// Finish runs only after the value is set, so the state waits out the delay.
			Finish();
		}

		#endregion
	
	}

}
