/*
 * Rebuilds the placemat model from saved positions and hands it to the presenter. OnEnter works in
 * a fixed order. It drops saved entries with empty ids and appends each collected character not
 * yet in the model, plus LilyMivilin once unlocked. It then strips the character whose mission
 * reward is still pending, and finally assigns the model and calls Touch.
 */
using UnityEngine;
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {

[System.Serializable]
[HutongGames.PlayMaker.ActionCategory("Collection")]
public class PopulatePlacematAction : CollectionAction {
	/// <summary>
	/// Working model shared by the helper methods while OnEnter runs.
	/// </summary>
	PlacematModel m_savedModel;
	/// <summary>
	/// Scratch list reused by ValidateSavedModel; later runs clear it rather than allocate a new
	/// one.
	/// </summary>
	List<NpcPlacematData> m_tempNpcPlacematDatas;
			
	public override void OnEnter()
	{
		// 2017 12 14 Didn't delete this because we need it for adding Lannodex on launch.
		LogIt.Warn ("PopulatePlacematAction does nothing now.");
		base.OnEnter();
		m_savedModel = saveService.playerData.placematPositions;
		m_savedModel = ValidateSavedModel (m_savedModel);
		AddMissingLannodex();
		RemoveNpcNotYetAwarded ();
		placematPresenter.model = m_savedModel;
		placematPresenter.Touch();
		Finish();
	}

	private void RemoveNpcNotYetAwarded() {
		string npcNotYetAwarded = saveService.playerData.missionNpcNotYetAwarded;
		if (!string.IsNullOrEmpty(npcNotYetAwarded)) {
			// Walking backwards keeps RemoveAt from shifting entries not yet visited. For example,
			// ids [A, B, A] with A pending remove index 2 and then index 0, leaving [B].
			for (int i = m_savedModel.npcs.Length - 1; i >= 0; i--) {
				if (m_savedModel.npcs [i].npcId == npcNotYetAwarded) {
					List<NpcPlacematData> tempList = new List<NpcPlacematData> (m_savedModel.npcs);
					LogIt.Log (Time.frameCount + " Removing npcId " + npcNotYetAwarded + " from placematNpcs.");
					tempList.RemoveAt (i);
					m_savedModel.npcs = tempList.ToArray ();
				}
			}	
		}
	}

	PlacematModel ValidateSavedModel(PlacematModel m_savedModel) {
		// Don't include bad model values
		if (m_tempNpcPlacematDatas == null) {
			m_tempNpcPlacematDatas = new List<NpcPlacematData>();
		} else {
			m_tempNpcPlacematDatas.Clear();
		}
		// A null npcs array comes out as an empty array, so later steps see a non-null array.
		if (m_savedModel.npcs != null) {
			for (int i = 0; i < m_savedModel.npcs.Length; i++) {
				if (string.IsNullOrEmpty(m_savedModel.npcs[i].npcId)) {
					LogIt.Error("PlacematPopulateAction", "m_savedModel has a null or empty npcsId.");
				} else {
					m_tempNpcPlacematDatas.Add (m_savedModel.npcs [i]);
				}
			}
		}
		m_savedModel.npcs = m_tempNpcPlacematDatas.ToArray ();
		return m_savedModel;
	}

	private void AddMissingLannodex() {
		// This holds the index plus one: an index of 4 passes 5 and an index of -1 passes 0.
		int highestLevelCompleted = saveService.playerData.highestLevelCompletedIndex + 1;
		string npcNotYetAwarded = saveService.playerData.missionNpcNotYetAwarded;
		List<string> npcsToAdd = mivilinDatabase.GetCollectedNpcIds(highestLevelCompleted, npcNotYetAwarded);
		if (saveService.playerData.mivilinLilyUnlocked) {
			npcsToAdd.Add ("LilyMivilin");
		}
		
		for (int i = 0; i < npcsToAdd.Count; i++) {
			string npcId = npcsToAdd [i];
			
			if (string.IsNullOrEmpty (npcId)) {
				LogIt.Error ("PlacematPopulateAction", "PlayerData shows a null or empty unlocked mivilin.");
				// An empty id ends the method, so ids after it in the list are not added.
				return;
			}
			if (!ModelContainsId (npcId)) {
				AddToModel (npcId);
			}
		}
	}

	private void AddToModel(string idToAdd) {
		NpcPlacematData[] tempArray = null;
		if (m_savedModel.npcs != null) {
			// Grows the array by one and copies it; for example, 3 entries become 4, with the new
			// id at index 3.
			tempArray = new NpcPlacematData[m_savedModel.npcs.Length + 1];
			m_savedModel.npcs.CopyTo (tempArray, 0);
		} else {
			tempArray = new NpcPlacematData[1];
		}
		tempArray [tempArray.Length - 1] = new NpcPlacematData (idToAdd);
		m_savedModel.npcs = tempArray;
	}
	
	private bool ModelContainsId(string idToCheck) {
		
		if (m_savedModel.npcs == null) {
			return false;
		}
		
		for (int i = 0; i < m_savedModel.npcs.Length; i++) {
			if (m_savedModel.npcs[i].npcId == idToCheck) {
				return true;
			}
		}
		
		return false;
	}
}

} // namespace QuameVio.Lannodex {
