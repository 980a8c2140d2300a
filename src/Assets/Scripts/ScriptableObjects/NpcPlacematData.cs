/*
 * Serializable record of an NPC's id and its placemat position. Equality compares both fields,
 * while the hash uses only the position.
 */
using System;
using UnityEngine;

[Serializable]
public struct NpcPlacematData : IEquatable<NpcPlacematData>
{
	public string npcId;

	public Vector2 matPosition;

	public NpcPlacematData(string npcId) : this()
	{
		this.npcId = npcId;
	}

	public bool Equals(NpcPlacematData other)
	{
		return matPosition == other.matPosition && npcId == other.npcId;
	}

	public override int GetHashCode()
	{
		return matPosition.GetHashCode();
	}
}
