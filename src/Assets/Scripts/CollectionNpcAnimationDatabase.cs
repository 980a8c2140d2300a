/*
 * Asset that lists animation data per NPC. GetAnimData returns the first entry whose npcId
 * matches, or null when none matches or the array is unset.
 */
using UnityEngine;

public class CollectionNpcAnimationDatabase : ScriptableObject
{
	public CollectionNpcAnimationData[] npcAnimData;

	public CollectionNpcAnimationData? GetAnimData(string npcId)
	{
		if (npcAnimData == null)
		{
			return null;
		}
		for (int i = 0; i < npcAnimData.Length; i++)
		{
			if (npcAnimData[i].npcId == npcId)
			{
				return npcAnimData[i];
			}
		}
		return null;
	}
}
