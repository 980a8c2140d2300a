/*
 * BubbleShooter whose PlayMaker FSM is disabled in Awake and enabled by StartGame, so the FSM runs
 * only after start.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	public class PlaymakerBubbleShooter : BubbleShooter {

		[SerializeField]
		PlayMakerFSM fsm;
		
		#region MonoBehaviour methods

		protected virtual void Awake() {
			fsm.enabled = false;
		}

		#endregion


		#region Public methods

		public override void StartGame() {
			fsm.enabled = true;
		}

		#endregion
	}

}
