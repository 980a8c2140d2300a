/*
 * ScriptableObject asset holding an inspector-filled array of MivilinData entries keyed by
 * mivilinId, plus lookups over it. Most queries scan the array directly, while GetName and
 * PickFurthestCollectableNpc use a dictionary built lazily from the same array. The collection
 * queries compare each entry's requiredLevelNumberCompleted with a completed level number to
 * decide what the player has gained, and GetFirstName trims a localized display name.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// This is a database of Lannodex, not NPCs.  MivilinId == npcId.  
    /// </summary>
    public class MivilinDatabase : ScriptableObject
    {
        /// <summary>
        /// Source array set in the inspector; every query reads from it, and the dictionary below
        /// only caches it.
        /// </summary>
        [SerializeField]
        MivilinData[] Lannodex = null;
        /// <summary>
        /// Built lazily by npcDictionary and not rebuilt while it has entries, so array changes
        /// after first use are not seen through it.
        /// </summary>
        Dictionary<string, MivilinData> m_npcDictionary = null;

        /// <summary>
        /// Reads the array length directly, with no null check.
        /// </summary>
        public int Count { get { return Lannodex.Length; } }

        /// <summary>
        /// Returns a new array holding the same entries, so replacing elements in it leaves the
        /// asset's array unchanged; returns null, with an error log, when the array is unset or
        /// empty.
        /// </summary>
        public MivilinData[] GetAllNpcs()
        {
            if (Lannodex == null || Lannodex.Length <= 0)
            {
                LogIt.Error("MivilinDatabase", "GetAllNpcs found no Lannodex");
                return null;
            }

            MivilinData[] copy = new MivilinData[Lannodex.Length];
            Lannodex.CopyTo(copy, 0);
            return copy;
        }

        /// <summary>
        /// Linear search for the first entry whose mivilinId matches. On an empty id, an empty
        /// array or no match, it sets the out value to default and returns false, logging an error
        /// only in the first two cases.
        /// </summary>
        public bool TryGetData(string npcId, out MivilinData dataToGet)
        {
            if (string.IsNullOrEmpty(npcId))
            {
                LogIt.Error("MivilinDatabase", "Should not be attempting to TryGetData a null or empty npcId");
                dataToGet = default(MivilinData);
                return false;
            }

            if (Lannodex == null || Lannodex.Length <= 0)
            {
                LogIt.Error("MivilinDatabase", "TryGetData cannot find any Lannodex");
                dataToGet = default(MivilinData);
                return false;
            }

            for (int i = 0; i < Lannodex.Length; ++i)
            {
                if (Lannodex[i].mivilinId == npcId)
                {
                    dataToGet = Lannodex[i];
                    return true;
                }
            }

            dataToGet = default(MivilinData);
            return false;
        }

        /// <summary>
        /// Given the number of normal levels the player has completed, returns a list of
        /// npcIds collected by completing those levels
        /// </summary>
        /// <param name="completedLevelNumber"></param>
        /// <returns></returns>
        public List<string> GetCollectedNpcIds(int completedLevelNumber, string excludeThisNpcId = null)
        {
            List<string> collectedNpcs = new List<string>();
            for (int i=0; i<Lannodex.Length; ++i)
            {
                // An entry counts when its required level is at or below the given number, it has
                // an id, it is not the excluded one and ignoreRequiredLevel is off. A null
                // exclusion excludes nothing. Example: with completedLevelNumber 5, entries
                // needing 3 and 5 are included and one needing 6 is not.
                bool collected = Lannodex[i].requiredLevelNumberCompleted <= completedLevelNumber &&
                     !string.IsNullOrEmpty(Lannodex[i].mivilinId) &&
                     Lannodex[i].mivilinId != excludeThisNpcId &&
                     !Lannodex[i].ignoreRequiredLevel;
                if (collected)
                {
                    collectedNpcs.Add(Lannodex[i].mivilinId);
                }

            }
            return collectedNpcs;
            
        }

        /// <summary>
        /// Given the highest normal level number the player has ever completed, returns the number of npcs collected by
        /// completing that level.
        /// </summary>
        public int GetCollectedNpcCount(int highestLevelNumberCompleted)
        {
            if (Lannodex == null || Lannodex.Length <= 0)
            {
                LogIt.Error("MivilinDatabase", "GetUnlockedNpcCount has no Lannodex");
                return 0;
            }

            // Counts by required level alone, so unlike GetCollectedNpcIds it also counts entries
            // with no id or with ignoreRequiredLevel set. Example: required levels 0, 2 and 4 with
            // a highest level of 3 give 2.
            int count = 0;
            for (int i = 0; i < Lannodex.Length; ++i)
            {
                if (Lannodex[i].requiredLevelNumberCompleted <= highestLevelNumberCompleted)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Same linear match as TryGetData, but an unset array or empty id just returns false
        /// without logging.
        /// </summary>
        public bool NpcExists(string npcId)
        {
            if (Lannodex == null || string.IsNullOrEmpty(npcId))
            {
                return false;
            }

            for (int i=0; i<Lannodex.Length; ++i)
            {
                if (Lannodex[i].mivilinId == npcId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks the id up in the cached dictionary. Returns the localized text when prettyName is
        /// a known text id, the raw prettyName with an error log when it is not, and null for an
        /// unknown id.
        /// </summary>
        public string GetName(string npcId)
        {
            MivilinData dataToGet = default(MivilinData);
            if (npcDictionary.TryGetValue(npcId, out dataToGet))
            {
                if (Localization.HasTextId(dataToGet.prettyName))
                {
                    return Localization.GetText(dataToGet.prettyName);
                }
                else
                {
                    LogIt.Error("MivilinDatabase", "GetName can't find localized text for " + dataToGet.prettyName);
                    return dataToGet.prettyName;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the text before the first space, unless that part is empty or exactly "Mivilin",
        /// in which case everything after the first space is returned. Example: "Red Fox" gives
        /// "Red", "Mivilin Red Fox" gives "Red Fox", and "Red" gives "Red".
        /// </summary>
        public string GetFirstName(string mivilinId)
        {
            string mivilinName = GetName(mivilinId);
            int indexOfLastName = mivilinName.IndexOf(" ");
            if (indexOfLastName < 0)
            {
                // no space found to separate, send the whole thing
                return mivilinName;
            }

            string firstName = mivilinName.Substring(0, indexOfLastName);
            if (string.IsNullOrEmpty(firstName) || firstName == "Mivilin")
            {
                // names starting with "Mivilin" use the word after it
                return mivilinName.Substring(indexOfLastName+1, mivilinName.Length-(indexOfLastName+1));
            }
            else
            {
                return firstName;
            }
        }

        /// <summary>
        /// Built on first access, or again whenever it is empty, by adding each array entry under
        /// its mivilinId; every id must be non-null and unique, because Dictionary.Add throws
        /// otherwise. It stays null while the array is unset or empty and no dictionary has been
        /// created.
        /// </summary>
        Dictionary<string, MivilinData> npcDictionary
        {
            get
            {
                if (m_npcDictionary == null || m_npcDictionary.Count <= 0)
                {
                    if (Lannodex != null && Lannodex.Length > 0)
                    {
                        if (m_npcDictionary == null)
                        {
                            m_npcDictionary = new Dictionary<string, MivilinData>();
                        }
                        else
                        {
                            Debug.LogWarning("This is very unexpected");
                            m_npcDictionary.Clear();
                        }

                        for (int i = 0; i < Lannodex.Length; ++i)
                        {
                            m_npcDictionary.Add(Lannodex[i].mivilinId, Lannodex[i]);
                        }
                    }
                }
                return m_npcDictionary;
            }
        }

        /// <summary>
        /// Returns the id whose entry needs the higher completed level, preferring npcOne on a tie.
        /// If only one id is known, that one is returned; if neither is, the result is null.
        /// Example: levels 4 and 7 return the second id, and 5 and 5 return the first.
        /// </summary>
        public string PickFurthestCollectableNpc(string npcOneId, string npcTwoId)
        {
            MivilinData npcOneData = default(MivilinData);
            MivilinData npcTwoData = default(MivilinData);
            if (npcDictionary.TryGetValue(npcOneId, out npcOneData))
            {
                if (npcDictionary.TryGetValue(npcTwoId, out npcTwoData))
                {
                    if (npcOneData.requiredLevelNumberCompleted >= npcTwoData.requiredLevelNumberCompleted)
                    {
                        return npcOneData.mivilinId;
                    }
                    else
                    {
                        return npcTwoData.mivilinId;
                    }
                }
                else
                {
                    return npcOneData.mivilinId;
                }
            }
            else if (npcDictionary.TryGetValue(npcTwoId, out npcTwoData))
            {
                return npcTwoData.mivilinId;
            }

            return null;
        }

    }
}
