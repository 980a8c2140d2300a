/*
 * Clears all input restrictions before the base entry logic runs and does not call Finish itself.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class ResetInputLockerAction : CollectionAction {
	
	public override void OnEnter() {
		InputLocker.Reset ();
		base.OnEnter ();
	}
}

}
