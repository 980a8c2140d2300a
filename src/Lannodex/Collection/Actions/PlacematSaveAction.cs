/*
 * Copies the placemat presenter's current model into player data as the saved positions, saves and
 * finishes.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.Lannodex {
[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class PlacematSaveAction : CollectionAction {
	public override void OnEnter() {
		base.OnEnter ();

		saveService.playerData.placematPositions = placematPresenter.model;

		saveService.Save ();

		Finish();
	}
}

}
