/*
 * Runs the shooter's intro and keeps the state active until the shooter raises IntroEvent; the
 * handler is removed on exit.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter {
	[HutongGames.PlayMaker.ActionCategory("Bubble Shooter")]
	public class BubbleShooterIntro : BubbleShooterAction {

		/// <summary>
		///  Called when the action is entered.
		/// </summary>
		public override void OnEnter() {
			base.OnEnter();
			// Subscribing before Intro is called catches an event raised during that call.
			bubbleShooter.IntroEvent += OnIntroDoneEvent;
			bubbleShooter.Intro();
		}

		private void OnIntroDoneEvent() {
			Finish();
		}
		
		public override void OnExit() {
			bubbleShooter.IntroEvent -= OnIntroDoneEvent;
			base.OnExit();
		}
		
	}

}
