using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Exposes placemat information - NPCs in the location.
/// This should return copies of the data, not the data itself.
/// </summary>
public interface IPlacematModel
{
    /// <summary>List of Npcs available in this location</summary>
    NpcPlacematData[] npcs { get; set; }
}

[Serializable]
public struct LocationData
{
    /// <summary>
    /// Keeps data saved under the old name LocationId loading into locationId; removing this
    /// attribute would drop those stored values.
    /// </summary>
    [FormerlySerializedAs("LocationId")]
    public string locationId;
    public string BackgroundResourcesPath;
    public string serverFileName;
}
[Serializable]
public struct PlacematModel
{
    public NpcPlacematData[] npcs;
}
