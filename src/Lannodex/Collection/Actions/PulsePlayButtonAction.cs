/*
 * Clears input restrictions, pulses the play button and finishes in the same frame.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class PulsePlayButtonAction : CollectionAction {

	public override void OnEnter()
	{
		base.OnEnter();
		InputLocker.Reset ();
		SendPulseEvent ();
		Finish();
	}
	
	private void SendPulseEvent() {
		PulsePlayButton.Pulse ();
	}
}

}
