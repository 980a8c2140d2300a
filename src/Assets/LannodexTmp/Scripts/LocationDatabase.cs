using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store information about map locations for the world map, so we can support both new
/// special event locations and returning content that's out of play.
/// </summary>
public class LocationDatabase
{
    private static LocationDatabase m_instance;

    // To create this ScriptableObject, create the LocationDataContainer ScriptableObject
    // and use the inspector to add new locations to the data container.
    private const string dataContainerResourcesPath = "LocationDataContainer";

    private Dictionary<string, LocationData> m_locationDictionary = new Dictionary<string, LocationData>();

    public string defaultLocationId { get; private set; }

    /// <summary>
    /// Later entries with the same locationId overwrite earlier ones in the dictionary. On null or
    /// empty input the dictionary stays empty, so every lookup returns null or false.
    /// </summary>
    public LocationDatabase(LocationDataContainer locationData)
    {
        if (locationData == null)
        {
            LogIt.Error("LocationDatabase", "null locationData");
            return;
        }

        if (locationData.locations.Length <= 0)
        {
            LogIt.Error("LocationDatabase", "empty locationData");
            return;
        }

        for(int i = 0; i < locationData.locations.Length; i++)
        {
            LocationData ld = locationData.locations[i];
            if (string.IsNullOrEmpty(ld.locationId))
            {
                LogIt.Error("LocationDatabase", "null ld.locationId");
                continue;
            }

            // The first entry with a non-empty id becomes the default. A later duplicate of that
            // id replaces the stored data but keeps the default id.
            if (string.IsNullOrEmpty(defaultLocationId))
            {
                defaultLocationId = ld.locationId;
            }

            // Entries with a null or empty id were skipped above, so every key here is a non-empty
            // string.
            m_locationDictionary[ld.locationId] = ld;
        }

        if (m_locationDictionary.Count <= 0)
        {
            LogIt.Error("LocationDatabase", "empty m_locationDictionary");
        }
    }

    /// <summary>
    /// Access to the singleton LocationDatabase instance. Will allocate memory on first access.
    /// </summary>
    public static LocationDatabase instance
    {
        get
        {
            // The constructor never yields null, so in practice the container is loaded only once,
            // on first access.
            if (m_instance == null)
            {
                m_instance = CreateSingletonInstance();
                if (m_instance == null)
                {
                    LogIt.Error("LocationDatabase", "CreateSingletonInstance returned null");
                }
            }
            return m_instance;
        }
    }


    /// <summary>
    /// Allocates an instance of the LocationDatabase for sharing in the static accessor.
    /// </summary>
    /// <returns>Does not return null.</returns>
    private static LocationDatabase CreateSingletonInstance()
    {
        // If the resource is missing, Load returns null and the constructor logs an error, leaving
        // an empty database.
        var locationDataContainer = Resources.Load<LocationDataContainer>(dataContainerResourcesPath);

        LocationDatabase locationDatabase = new LocationDatabase(locationDataContainer);

        return locationDatabase;
    }

    /// <summary>
    /// Given a location id from the inspector, do dictionary lookups for loading the server data.
    /// </summary>
    /// <param name="locationId"></param>
    /// <returns>Null only if there was a real problem.</returns>
    public string GetServerFileName(string locationId)
    {
        if (string.IsNullOrEmpty(locationId))
        {
            LogIt.Error("LocationDatabase", "GetServerFileName received a null or empty locationId");
            return null;
        }

        LocationData locationData;
        if (m_locationDictionary.TryGetValue(locationId, out locationData))
        {
            return locationData.serverFileName;
        }

        LogIt.Error("LocationDatabase", "Could not find server path for locationId "+locationId);
        return null;
    }

    public List<string> GetLocationIdList()
    {
        // Returns a new list in dictionary key order. Changing it does not affect the database.
        return new List<string>(m_locationDictionary.Keys);
    }
        
    public string GetResourcesPath(string locationId)
    {
        if (string.IsNullOrEmpty(locationId))
        {
            LogIt.Error("LocationDatabase", "GetResourcesPath received a null or empty locationId");
            return null;
        }

        LocationData locationData;
        if (m_locationDictionary.TryGetValue(locationId, out locationData))
        {
            return locationData.BackgroundResourcesPath;
        }

        LogIt.Error("LocationDatabase", "Could not find resources path for locationId "+locationId);
        return null;
    }

    public bool IsValidLocationId(string locationId)
    {
        if (string.IsNullOrEmpty(locationId))
        {
            return false;
        }

        return m_locationDictionary.ContainsKey(locationId);
    }
}
