using System.Collections.Generic;

/// <summary>
/// Objects that have data that need persisting
/// need to implement this interface.
/// </summary>
public interface ISaveable
{
    /// <summary>Returns all relevant game data to save</summary>
    Dictionary<string, object> GetSaveData();

    /// <summary>Loads game data from dictionary</summary>
    void Load(Dictionary<string, object> saveData);
}
