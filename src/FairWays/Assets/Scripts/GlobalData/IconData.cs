using System;
using UnityEngine;

/// <summary>
/// Unique data about an Icon
/// </summary>
[Serializable]
public struct IconData
{
    /// <summary>
    /// The id of the Icon as an identifier.
    /// </summary>
    public string id;

    /// <summary>
    /// The Icon as Sprite type.
    /// </summary>
    public Sprite icon;
}
