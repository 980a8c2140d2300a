/*
 * Base PlayMaker action caching the owner's BubbleShooter component in Awake for subclasses to
 * use.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	public class BubbleShooterAction : HutongGames.PlayMaker.FsmStateAction {
		protected BubbleShooter bubbleShooter;

		#region MonoBehaviour Methods

		public override void Awake() {
			base.Awake();
			bubbleShooter = Owner.GetComponent<BubbleShooter>();
		}

		#endregion

	}

}
