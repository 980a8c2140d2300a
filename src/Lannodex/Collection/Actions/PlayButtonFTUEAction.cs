/*
 * Runs the play-button tutorial once. On the first visit it records the FTUE key and saves, places
 * the arrow prefab under the popup attach point, opens the HUD's play-button popup and limits
 * input to playing a level. Later visits finish immediately.
 */
using UnityEngine;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
	[System.Serializable]
	[HutongGames.PlayMaker.ActionCategory("Collection")]
	public class PlayButtonFTUEAction : CollectionAction
	{
		public GameObject downArrow;
		public Vector3 localPositionForArrow;

	    private const string MIVILIN_INITIAL_FTUE_PLAY_BUTTON = "lannodex_initial_ftue_play_button";

		public override void OnEnter ()
		{
			base.OnEnter ();

			bool ftueHasRunBefore = saveService.playerData.completedFtues.Contains (MIVILIN_INITIAL_FTUE_PLAY_BUTTON);
			if (!ftueHasRunBefore) {
					// The key is saved before anything is shown, so the tutorial is not offered
					// again on later entries.
					saveService.playerData.completedFtues.Add (MIVILIN_INITIAL_FTUE_PLAY_BUTTON);
					saveService.Save ();
					GameObject g = Object.Instantiate (downArrow);
					g.transform.SetParent (popupService.attachPoint);
					g.transform.localPosition = localPositionForArrow;
					g.transform.localScale = Vector3.one;
					hud.OpenFTUEPlayButtonPopup ();
					InputLocker.allowedInputs = InputLocker.Inputs.PLAY_LEVEL;
					Sony.Analytics.DDNA_Tutorial_Event("playButtonFTUE");
			} else {
					Finish ();
					return;
			}
		}
	}
}
