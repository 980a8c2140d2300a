/*
 * Serializable, inspector-edited definition of a bonus mission: who gives it, what kind it is and
 * how many items it needs. Two definitions are equal only when all four fields match.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
	[Serializable]
	public struct BonusMissionData : IEquatable<BonusMissionData>
	{
		public string bonusMissionId; // "Sneezeweed"

		/// <summary>
		/// Keeps values that were serialized under the old field name loading into this field.
		/// </summary>
		[UnityEngine.Serialization.FormerlySerializedAs("requiredMivilinId")]
		public string giverMivilinId; // "Gutsy"

		public BonusMissionType missionType; // CollectCollectible
		public int quantityRequired;

	    public bool Equals(BonusMissionData other)
    	{
        	return
        	    other.bonusMissionId == this.bonusMissionId && 
        	    other.missionType == this.missionType && 
        	    other.quantityRequired == this.quantityRequired && 
        	    other.giverMivilinId == this.giverMivilinId;
    	}

    	public override int GetHashCode()
    	{
        	// Hashes on the id alone, which is consistent with Equals because equal values always
        	// share an id.
        	return bonusMissionId.GetHashCode();
    	}
	}
}
