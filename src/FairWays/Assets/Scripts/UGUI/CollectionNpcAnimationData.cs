using System;
using UnityEngine;

/// <summary>
/// NPC animation data for a location.
/// </summary>
[Serializable]
public struct CollectionNpcAnimationData
{
    /// <summary>
    /// Npc id of npc to load in this location.
    /// </summary>
    public string npcId;

    /// <summary>
    /// This is the path to the prefab containing the animator being used for this location i.e
    /// UGUINormal/Prefabs/CollectionScreen/CollectionScreenScene1
    /// </summary>
    public string animResourcePath;

    /// <summary>
    /// Type of occurrence: (day or night type)
    /// </summary>
    public int animatorNpcType;
}
