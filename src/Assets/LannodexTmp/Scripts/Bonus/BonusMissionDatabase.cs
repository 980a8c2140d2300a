/*
 * A ScriptableObject asset that holds the bonus mission definitions entered in the inspector and
 * serves them by id.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class BonusMissionDatabase : ScriptableObject
	{
		[SerializeField]
		private BonusMissionData[] bonusMissions;

		public BonusMissionData[] GetAllMissionInfo()
		{
			// Returns a new array so callers can't replace or reorder entries in the asset's own
			// array. The elements are structs, so they are copied by value.
			BonusMissionData[] copy = new BonusMissionData[bonusMissions.Length];
			bonusMissions.CopyTo(copy, 0);
			return copy;
		}

	    /// <summary>
	    /// Returns null after logging a warning, both when the table is empty and when no id
	    /// matches. Otherwise it returns the first entry whose id matches.
	    /// </summary>
	    public BonusMissionData? GetMissionInfo(string bonusMissionId)
		{
			if (bonusMissions == null || bonusMissions.Length <= 0)
			{
				Debug.LogWarning("MissionDatabase doesn't seem to have any MissionInfos.");
				return null;
			}

            for(int i = 0; i < bonusMissions.Length; i++)
            {
                if (bonusMissions[i].bonusMissionId == bonusMissionId)
                {
                    return bonusMissions[i];
                }
            }

			Debug.LogWarning("Cannot find MissionInfo for " + bonusMissionId);

            return null;
		}
	}
}
