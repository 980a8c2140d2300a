/*
 * Inspector-edited cinematics, each a named list of dialogue lines, kept in a ScriptableObject
 * asset for lookup by id.
 */
using UnityEngine;

[System.Serializable]
public class CinematicData
{
    public string cinematicId;
    public DialogueData[] dialogueLines;
}
    
public class CinematicDatabase : ScriptableObject
{
    public CinematicData[] cinematicData;

    /// <summary>
    /// Returns the first entry with a matching id. An empty table is logged as an error, but a
    /// missing id just returns null silently.
    /// </summary>
    public CinematicData GetCinematicData(string cinematicId)
    {
        if (cinematicData == null || cinematicData.Length <= 0)
        {
            Debug.LogError("CinematicDatabase is missing CinematicData.");
            return null;
        }

        for(int i = 0; i < cinematicData.Length; i++)
        {
            if (cinematicData[i].cinematicId == cinematicId)
            {
                return cinematicData[i];
            }
        }
        return null;
    }
}
