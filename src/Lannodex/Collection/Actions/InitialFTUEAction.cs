/*
 * Plays the opening cinematic once for a new player, then branches the state. OnEnter sends
 * noEvent when the FTUE key is already saved or any level is completed. Otherwise a coroutine
 * locks all input, waits two seconds and opens the cinematic popup. When the popup reports done,
 * HandleDoneEvent closes it, records the key, saves and fires yesEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuameVio;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {

[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class InitialFTUEAction : CollectionAction {
	public HutongGames.PlayMaker.FsmEvent yesEvent;
	public HutongGames.PlayMaker.FsmEvent noEvent;

	CinematicPopup m_dialoguePopup;
	/// <summary>
	/// Stored in completedFtues, so changing the value makes existing saves look as if this FTUE
	/// never ran.
	/// </summary>
	private const string INITIAL_FTUE_KEY = "lannodex_intial_ftue";

	public override void OnEnter()
	{
		base.OnEnter();

		bool initialFtueHasRunBefore = saveService.playerData.completedFtues.Contains(INITIAL_FTUE_KEY);
		LogIt.Log(Time.frameCount+" InitialFTUEAction got initialFtueHasRunBefore: " + initialFtueHasRunBefore + " and highestLevelCompletedIndex: " + saveService.playerData.highestLevelCompletedIndex);
		// A highestLevelCompletedIndex of 0 or more skips the FTUE; any negative value with no
		// saved key lets it run.
		if (initialFtueHasRunBefore || saveService.playerData.highestLevelCompletedIndex >= 0) {
			LogIt.Log("Skipping intial FTUE");
			Fsm.Event(noEvent);
			Finish();
			return;
		} else if (!initialFtueHasRunBefore) {
			Sony.Analytics.DDNA_Tutorial_Event("papaMivilinIntroFTUE");
		}

		StartCoroutine(StartFTUEAfterDelay(2f));
	}

	IEnumerator StartFTUEAfterDelay (float delay) {
		InputLocker.allowedInputs = InputLocker.Inputs.NONE;
		yield return new WaitForSeconds (delay);
		
		CinematicData cData = cinematicDatabase.GetCinematicData("PapaMivilinFTUE");
		m_dialoguePopup = popupService.GetPopup<CinematicPopup>("CinematicPopup");
		m_dialoguePopup.DoneEvent += HandleDoneEvent;
		m_dialoguePopup.RunCinematic(cData);
		popupService.OpenPopup(m_dialoguePopup);
	}

	private void HandleDoneEvent() {
		m_dialoguePopup.DoneEvent -= HandleDoneEvent;
		popupService.ClosePopup(m_dialoguePopup);
		saveService.playerData.completedFtues.Add(INITIAL_FTUE_KEY);
		saveService.Save();
		Fsm.Event(yesEvent);
	}
}

} // namespace QuameVio.Lannodex {
