using UnityEngine;

/// <summary>
/// Allows us to reference a clip by name. Clip should exist in the Resources folder.
/// </summary>
[System.Serializable]
public struct SometimesClip
{
    /// <summary>The name of the clip in the Resources folder</summary>
    public string name;

    /// <summary>Stores the chance the clip should be played</summary>
    [Range(0f, 1f)]
    public float chance;
}
