/*
 * Processes any saved deeplink and finishes the state only when that processing calls back.
 */
using UnityEngine;
using Sony;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class ProcessDeeplinkAction : CollectionAction {
	
	public override void OnEnter()
	{
		base.OnEnter();
		Deeplinks.ProcessSavedDeeplink(delegate {
			Finish();
		});
	}
}

}
