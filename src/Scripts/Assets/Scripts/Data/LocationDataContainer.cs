/*
 * A ScriptableObject asset that only holds an array of LocationData entries.
 */
using UnityEngine;

public class LocationDataContainer : ScriptableObject {
    public LocationData[] locations;
}
