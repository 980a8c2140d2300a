/*
 * Asset holding the mission and mission item definitions. Lookups scan the serialized arrays in
 * order and return the first match, or null with a logged warning or error. The level-based query
 * picks the first mission whose level window contains the level after the given one.
 */
using System.Collections.Generic;

using QuameVio.Frameworks.Localization;

using UnityEngine;

namespace QuameVio.Lannodex {
    public class MissionDatabase : ScriptableObject {
        [SerializeField]
        private MissionInfo[] m_missions;

        [SerializeField]
        private MissionItemInfo[] m_missionItems;
        
        /// <summary>
        /// Returns a new array so callers can't replace entries in the asset's own array; the
        /// MissionInfo objects inside are shared, not copied.
        /// </summary>
        public MissionInfo[] GetAllMissionInfo() {
            MissionInfo[] toReturn = new MissionInfo[m_missions.Length];
            m_missions.CopyTo(toReturn, 0);
            return toReturn;
        }

        /// <summary>
        /// Linear search; after a warning, returns null when the list is empty or no id matches.
        /// </summary>
        public MissionInfo GetMissionInfo(string missionId) {
            if (m_missions == null || m_missions.Length <= 0) {
                Debug.LogWarning("MissionDatabase doesn't seem to have any MissionInfos.");
                return null;
            }

            for (int i = 0; i < m_missions.Length; i++) {
                if (m_missions[i].missionId == missionId) {
                    return m_missions[i];
                }
            }

            Debug.LogWarning("Cannot find MissionInfo for " + missionId);
            return null;
        }

        /// <summary>
        /// Picks the singular or plural field of the first matching item and localizes it when the
        /// localization table has that key; otherwise the stored text is returned as is. Returns
        /// null for an empty id, a missing item list or an unknown id.
        /// </summary>
        public string GetItemName(string itemId, bool plural = false) {
            if (string.IsNullOrEmpty(itemId) || m_missionItems == null) {
                return null;
            }
            for (int i = 0; i < m_missionItems.Length; i++) {
                if (m_missionItems[i].itemId == itemId) {
                    string foundName = (plural == false) ? m_missionItems[i].prettyNameSingular : m_missionItems[i].prettyNamePlural;
                    if (Localization.HasTextId(foundName) == true) {
                        return Localization.GetText(foundName);
                    }
                    else {
                        return foundName;
                    }
                }
            }

            LogIt.Error("MissionDatabase", "Unable to find name for itemId " + itemId);
            return null;
        }

       



        /// <summary>
        /// Returns the first mission whose startBeforeLevelNumber is at most playerLevel + 1 and
        /// whose mivilinUnlockLevelNumber is above playerLevel + 1. Example: playerLevel 4 checks
        /// level 5, so a mission starting at 3 and unlocking at 8 matches, while one unlocking at 5
        /// does not.
        /// </summary>
        public MissionInfo GetMissionInfoBasedOnPlayerLevel(int playerLevel) {
            int startOfMissionIncludesLevel = playerLevel + 2;
            int endMissionStopsAfterLevel = playerLevel + 1;
            MissionInfo[] mInfos = GetAllMissionInfo();
            for (int i = 0; i < mInfos.Length; i++) {
                if (startOfMissionIncludesLevel <= mInfos[i].startBeforeLevelNumber) continue;
                if (endMissionStopsAfterLevel >= mInfos[i].mivilinUnlockLevelNumber) continue;
                LogIt.Log(Time.frameCount + " returning MissionInfo " + mInfos[i] + " because we are in the middle of that mission.");
                return mInfos[i];
            }
            return null;
        }
    }

    /// <summary>
    /// One mission. MissionService treats its item levels as running from startBeforeLevelNumber to
    /// the level before mivilinUnlockLevelNumber, and the unlock level as awarding
    /// unlocksMivilinId.
    /// </summary>
    [System.Serializable]
    public class MissionInfo {
        public string missionId;
        public int startBeforeLevelNumber;

        public string missionGiverMivilinId;
        public string missionStartBlurb;

        public string unlocksMivilinId;
        public int mivilinUnlockLevelNumber;

        public string dialogueIdOnComplete;

        public override string ToString() {
            return "[MissionInfo. missionId " + missionId +
                ", startBeforeLevelNumber " + startBeforeLevelNumber +
                ", mivilinUnlockLevelNumber " + mivilinUnlockLevelNumber +
                "]";
        }
    }
}
