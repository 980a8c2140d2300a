/*
 * Works out which story mission the player is on from the highest completed level in save data and
 * the level windows in the mission database. It counts item goals by scanning the bubble layouts
 * of the RescueMivilin levels inside a window. Level numbers here are highestLevelCompletedIndex +
 * 1, the last level the player finished. Accepting a mission stores its id; completing a known
 * mission clears the id and the pending npc award, saves and raises MivilinUnlocked.
 */
using System;
using System.Collections.Generic;

using QuameVio.BubbleShooter;

using UnityEngine;

namespace QuameVio.Lannodex {
    public class MissionService : MonoBehaviour, IMissionService {
        [SerializeField]
        private LannodexSaveService m_saveService;

        [SerializeField]
        private MissionDatabase m_missionDatabase;

        /// <summary>
        /// Raised by CompleteCurrentMission with the unlocked mivilin id, after the save.
        /// </summary>
        public event Action<string> MivilinUnlocked;

        #region API
        /// <summary>
        /// True only when a current mission exists, the last completed level is not its unlock
        /// level (for a mission with a mivilin id), the mission has started, and that level was a
        /// RescueMivilin level. Example: if the current mission runs from 5 and unlocks at 10, a
        /// last level of 7 in RescueMivilin mode gives true, and a last level of 10 gives false.
        /// </summary>
        public bool GetItemsWereJustCollected() {
            MissionInfo justCompletedMission = GetCurrentMissionInfo();
            bool mivilinJustUnlocked = 
                (justCompletedMission != null) &&
                (string.IsNullOrEmpty(justCompletedMission.unlocksMivilinId) == false) &&
                (justCompletedMission.mivilinUnlockLevelNumber == m_saveService.playerData.lastLevelCompleted);
            
            if (justCompletedMission == null) {
                return false;
            }
            LogIt.Log("mivilinJustUnlocked is " + mivilinJustUnlocked + ". currentMission: " + justCompletedMission + ", unlocksMivilinId: " + justCompletedMission.unlocksMivilinId + ", mivilinUnlockLevelNumber: " + justCompletedMission.mivilinUnlockLevelNumber + ", lastLevelCompleted: " + m_saveService.playerData.lastLevelCompleted);
            if (mivilinJustUnlocked) {
                // You don't want to show this popup if the item was a freebie encounter.
                return false;
            }

            if (justCompletedMission.startBeforeLevelNumber > m_saveService.playerData.lastLevelCompleted) {
                // The mission hasn't started yet.
                return false;
            }

            LannodexLevelData levelData = LevelDatabase.GetLevelData(m_saveService.playerData.lastLevelCompleted);
            return levelData.gameMode == GameMode.RescueMivilin.ToString();
        }

        /// <summary>
        /// True while a mission is accepted or a mivilin from one is still waiting to be awarded.
        /// </summary>
        public bool missionIsInProgress {
            get {
                return 
                    string.IsNullOrEmpty(m_saveService.playerData.currentMissionId) == false ||
                    string.IsNullOrEmpty(m_saveService.playerData.missionNpcNotYetAwarded) == false;
            }
        }

        /// <summary>
        /// Mission whose unlock level equals the highest completed level; for example, index 9
        /// gives level 10 and matches a mission unlocking at 10. Returns null before any level is
        /// done or when none matches.
        /// </summary>
        public MissionInfo GetMissionJustEnding() {
            int localHighestLevelCompleted = m_saveService.playerData.highestLevelCompletedIndex + 1;
            if (localHighestLevelCompleted < 1) {
                return null; // HighestLevelCompleted is -1 at the beginning of the game
            }
            MissionInfo[] missionInfos = m_missionDatabase.GetAllMissionInfo();
            for (int i = 0; i < missionInfos.Length; i++) {
                if (localHighestLevelCompleted == missionInfos[i].mivilinUnlockLevelNumber) {
                    return missionInfos[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True if any mission unlocks above the highest completed level.
        /// </summary>
        public bool HasMoreMissions() {
            int localHighestLevelCompleted = m_saveService.playerData.highestLevelCompletedIndex + 1;
            MissionInfo[] missionInfos = m_missionDatabase.GetAllMissionInfo();
            for (int i = 0; i < missionInfos.Length; i++) {
                if (localHighestLevelCompleted < missionInfos[i].mivilinUnlockLevelNumber) {
                    // There still remains a mission that the player hasn't unlocked.
                    LogIt.Log(Time.frameCount + " No missions remaining after level " + localHighestLevelCompleted + ".");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Let L be the highest completed level. A mission is in progress when its
        /// startBeforeLevelNumber is at most L + 1 and it unlocks after L, and the first such
        /// mission is returned at once. Otherwise the loop remembers a mission whose
        /// startBeforeLevelNumber is exactly L + 2 and one that unlocks exactly at L, and the code
        /// below chooses between them.
        /// </summary>
        public MissionInfo GetCurrentMissionInfo() {
            int startOfMissionIncludesLevel = m_saveService.playerData.highestLevelCompletedIndex + 2;
            int endOfMissionIncludesLevel = m_saveService.playerData.highestLevelCompletedIndex + 1;
            MissionInfo[] mInfos = m_missionDatabase.GetAllMissionInfo();
            MissionInfo justCompletedMission = null;
            MissionInfo aboutToStartMission = null;
            for (int i = 0; i < mInfos.Length; i++) {
                if (startOfMissionIncludesLevel > mInfos[i].startBeforeLevelNumber &&
                    endOfMissionIncludesLevel < mInfos[i].mivilinUnlockLevelNumber) {
                    LogIt.Log(Time.frameCount + " returning MissionInfo " + mInfos[i] + " because we are in the middle of that mission.");
                    return mInfos[i];
                }

                if (startOfMissionIncludesLevel == mInfos[i].startBeforeLevelNumber) {
                    aboutToStartMission = mInfos[i];
                }
                if (endOfMissionIncludesLevel == mInfos[i].mivilinUnlockLevelNumber) {
                    justCompletedMission = mInfos[i];
                }
            }

            // When both candidates exist, the pending npc award decides first, then the accepted
            // mission id, and aboutToStartMission is the fallback. Example: with L 10, mission A
            // unlocking at 10 and mission B with startBeforeLevelNumber 12, a pending award of A's
            // mivilin returns A, and no pending award returns B.
            if (aboutToStartMission != null && justCompletedMission == null) {
                LogIt.Log(Time.frameCount + " Returing aboutToStartMission " + aboutToStartMission + " because justCompletedMission is null");
                return aboutToStartMission;
            }
            else if (aboutToStartMission == null && justCompletedMission != null) {
                LogIt.Log(Time.frameCount + " Returing justCompletedMission " + justCompletedMission + " because aboutToStartMission is null");
                return justCompletedMission;
            }
            else if (aboutToStartMission == null && justCompletedMission == null) {
                LogIt.Error("MissionService", "GetAvailableMission could not find an available mission");
                return null;
            }

            // Neither of them are null.
            if (m_saveService.playerData.missionNpcNotYetAwarded == justCompletedMission.unlocksMivilinId) {
                LogIt.Log(Time.frameCount + " returning justCompletedMission " + justCompletedMission + " because the npcIds match");
                return justCompletedMission;
            }

            // With no pending award, the finished mission is passed over for the next one.
            if (string.IsNullOrEmpty(m_saveService.playerData.missionNpcNotYetAwarded)) {
                LogIt.Log(Time.frameCount + " returning aboutToStartMission " + aboutToStartMission + " because we have no npcId to unlock");
                return aboutToStartMission;
            }

            if (string.IsNullOrEmpty(m_saveService.playerData.currentMissionId) == false) {
                if (m_saveService.playerData.currentMissionId == aboutToStartMission.missionId) {
                    LogIt.Log(Time.frameCount + " returning aboutToStartMission " + aboutToStartMission + " because missionIds match");
                    return aboutToStartMission;
                }
                else if (m_saveService.playerData.currentMissionId == justCompletedMission.missionId) {
                    LogIt.Log(Time.frameCount + " returning justCompletedMission " + justCompletedMission + " because missionIds match");
                    return justCompletedMission;
                }
            }
            
            // Reached when a pending npc award does not match the just-completed mission and the
            // saved mission id matches neither candidate.
            LogIt.Error("MissionService", "GetAvailableMissionInfo is picking aboutToStartMission");
            return aboutToStartMission;
        }

        /// <summary>
        /// Stores the id only when it is non-empty, no mission is already accepted and the database
        /// knows the id. Each rejection logs an error and leaves save data unchanged.
        /// </summary>
        public void AcceptMission(string missionId) {
            if (string.IsNullOrEmpty(missionId)) {
                LogIt.Error("MissionService", "Cannot accept a null or empty string for a missionId.");
                return;
            }

            if (string.IsNullOrEmpty(m_saveService.playerData.currentMissionId) == false) {
                LogIt.Error("MissionService", "We should not be accepting missionId " + missionId + " if the player is already on currentMissionId " + m_saveService.playerData.currentMissionId);
                return;
            }

            MissionInfo missionInfo = m_missionDatabase.GetMissionInfo(missionId);
            if (missionInfo == null) {
                LogIt.Error("MissionService", "Cannot find MissionInfo for " + missionId);
                return;
            }

            m_saveService.playerData.currentMissionId = missionId;
            m_saveService.Save();
        }

        /// <summary>
        /// Finds the first mission whose window, from startBeforeLevelNumber through
        /// mivilinUnlockLevelNumber, holds levelNumber. On the unlock level, the result is just the
        /// mivilin: 0 before and 1 after, out of 1. Otherwise item bubbles are tallied per item id
        /// across the window's RescueMivilin levels. Totals count every bubble, beforeQuantity
        /// counts levels before levelNumber, and afterQuantity counts levels up to and including
        /// it. Example: a shell in levels 3, 5 and 7 with levelNumber 5 gives before 1, after 2,
        /// total 3.
        /// </summary>
        internal ItemProgress[] GetItemProgressForLevel(int levelNumber) {
            MissionInfo[] missions = m_missionDatabase.GetAllMissionInfo();
            for (int i = 0; i < missions.Length; i++) {
                if (levelNumber < missions[i].startBeforeLevelNumber) continue;
                if (levelNumber > missions[i].mivilinUnlockLevelNumber) continue;
                if (levelNumber == missions[i].mivilinUnlockLevelNumber) {
                    ItemProgress[] justTheAwardedMivilin = new ItemProgress[1];
                    justTheAwardedMivilin[0].stringId = missions[i].unlocksMivilinId;
                    justTheAwardedMivilin[0].beforeQuantity = 0;
                    justTheAwardedMivilin[0].afterQuantity = 1;
                    justTheAwardedMivilin[0].totalQuantity = 1;
                    return justTheAwardedMivilin;
                }
                else {
                    int missionStartLevel = missions[i].startBeforeLevelNumber;
                    int missionEndLevel = missions[i].mivilinUnlockLevelNumber - 1;

                    Dictionary<string, ItemProgress> progress = new Dictionary<string, ItemProgress>();
                    for (int lNum = missionStartLevel; lNum <= missionEndLevel; lNum++) {
                        LannodexLevelData lData = LevelDatabase.GetLevelData(lNum);
                        if (lData == null) {
                            LogIt.Error("MissionService", "Unable to find lData for level_" + lNum);
                            continue;
                        }
                        if (lData.gameMode != GameMode.RescueMivilin.ToString()) continue;
                        // You managed to find a RescueMivilin Level, lets parse it into item progress.
                        foreach (BubbleTypeBubbleDataPair bPair in lData.bubbles) {
                            if (bPair.bubbleType == 2 /*Item*/) {
                                object itemStringId = null;
                                if (bPair.bubbleData.TryGetValue("item", out itemStringId)) {
                                    string itemString = (string)itemStringId;
                                    if (progress.ContainsKey(itemString)) {
                                        ItemProgress saveMe = progress[itemString];
                                        saveMe.totalQuantity++;
                                        if (lNum < levelNumber) saveMe.beforeQuantity++;
                                        if (lNum <= levelNumber) saveMe.afterQuantity++;
                                        // Writes the modified entry back so the dictionary holds
                                        // the new counts.
                                        progress[itemString] = saveMe;
                                    }
                                    else {
                                        ItemProgress saveMe = new ItemProgress();
                                        saveMe.stringId = itemString;
                                        saveMe.totalQuantity++;
                                        if (lNum < levelNumber) saveMe.beforeQuantity++;
                                        if (lNum <= levelNumber) saveMe.afterQuantity++;
                                        progress[itemString] = saveMe;
                                    }
                                }
                                else {
                                    // Such bubbles are skipped here, unlike in GetItemGoals, which
                                    // counts them as Unknown.
                                    LogIt.Error("MissionService", "Found an ItemBubble with no item inside.");
                                }
                            }
                        }
                    }
                    ItemProgress[] theList = new ItemProgress[progress.Count];
                    int j = 0;
                    foreach (ItemProgress p in progress.Values) {
                        theList[j++] = p;
                    }
                    // Before this and after this.
                    return theList;
                }
            }
            // Returns null when no mission window contains the level.
            LogIt.Error("MissionService", "GetItemProgressForLevel(" + levelNumber + ") could not find a matching mission.");
            return null;
        }

        /// <summary>
        /// Scans the current mission's window backwards from the level before the unlock to find
        /// its last RescueMivilin level, and reports whether the player has reached it. Example: a
        /// window of 5 to 9 with item levels 6 and 8 needs level 8, so a highest completed level of
        /// 7 gives false. A window with no item level counts as collected, after an error; no
        /// current mission gives false.
        /// </summary>
        public bool GetAllItemsAreCollected() {
            MissionInfo mission = GetCurrentMissionInfo();
            if (mission == null) return false;
            int missionStartLevel = mission.startBeforeLevelNumber;
            int missionEndLevel = mission.mivilinUnlockLevelNumber - 1;
            int lastItemLevel = int.MinValue;
            for (int lNum = missionEndLevel; lNum >= missionStartLevel; lNum--) {
                LannodexLevelData lData = LevelDatabase.GetLevelData(lNum);
                if (lData.gameMode == GameMode.RescueMivilin.ToString()) {
                    lastItemLevel = lNum;
                    break;
                }
            }

            if (lastItemLevel == int.MinValue) {
                LogIt.Error("MissionService", "MissionService cannot find any item levels for mission " + mission.missionId);
                return true;
            }

            int highestLevel = m_saveService.playerData.highestLevelCompletedIndex + 1;
            return highestLevel >= lastItemLevel;
        }

        /// <summary>
        /// With no accepted mission, only the pending npc award is cleared, and nothing is saved
        /// here. With one, the database mission's mivilin is unlocked and the id is cleared and
        /// saved, then MivilinUnlocked fires. An id the database doesn't know changes nothing.
        /// </summary>
        public void CompleteCurrentMission() {
            string missionId = m_saveService.playerData.currentMissionId;

            if (string.IsNullOrEmpty(missionId)) {
                // We're never starting a mission in the first place. Just an npc is unlocking via the goddamn walk-up.
                m_saveService.playerData.missionNpcNotYetAwarded = null; // Unlock the next NPC.
                return;
            }

            MissionInfo missionInfo = m_missionDatabase.GetMissionInfo(missionId);
            if (missionInfo != null) {
                string unlockedMivilinId = missionInfo.unlocksMivilinId;
                UnlockMivilin(unlockedMivilinId);
                m_saveService.playerData.currentMissionId = null;
                m_saveService.Save();

                if (MivilinUnlocked != null) {
                    MivilinUnlocked.Invoke(unlockedMivilinId);
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears the pending npc award in every case, logging an error when the id is empty or
        /// differs from the pending one; saving is left to the caller.
        /// </summary>
        private void UnlockMivilin(string unlockedMivilinId) {
            if (string.IsNullOrEmpty(unlockedMivilinId)) {
                Debug.LogError("Why are we trying to unlock a null or empty mivilin id?");
            }
            else if (string.IsNullOrEmpty(m_saveService.playerData.missionNpcNotYetAwarded) == false &&
                    m_saveService.playerData.missionNpcNotYetAwarded != unlockedMivilinId) {
                LogIt.Error("MissionService", "We are attempting to unlock mivilin " + unlockedMivilinId + " but the player is unlocking npcId " + m_saveService.playerData.missionNpcNotYetAwarded);
            }
            m_saveService.playerData.missionNpcNotYetAwarded = null;
        }

        /// <summary>
        /// Counts item bubbles per item id over the RescueMivilin levels from
        /// startBeforeLevelNumber to the level before the unlock. A bubble counts as reached when
        /// its level is at or below the player's highest completed level. Example: a shell in
        /// levels 3 and 7 with player level 5 gives shell 1 of 2. Returns null for an empty id, and
        /// an empty array, after an error, when no goals exist.
        /// </summary>
        public ItemGoal[] GetItemGoals(string missionId) {
            if (string.IsNullOrEmpty(missionId)) {
                return null;
            }
            MissionInfo missionInfo = m_missionDatabase.GetMissionInfo(missionId);

            int missionStartLevel = missionInfo.startBeforeLevelNumber;
            int missionEndLevel = missionInfo.mivilinUnlockLevelNumber - 1;
            int playerLevel = m_saveService.playerData.highestLevelCompletedIndex + 1;
            Dictionary<string, ItemGoal> itemTypeToQuantity = new Dictionary<string, ItemGoal>();
            for (int levelNumber = missionStartLevel; levelNumber <= missionEndLevel; levelNumber++) {
                LannodexLevelData lData = LevelDatabase.GetLevelData(levelNumber);
                if (lData == null) {
                    LogIt.Error("MissionService", "Unable to find lData for level_" + levelNumber);
                    continue;
                }
                if (lData.gameMode != GameMode.RescueMivilin.ToString()) continue;
                bool foundAnItem = false;
                foreach (BubbleTypeBubbleDataPair bPair in lData.bubbles) {
                    if (bPair.bubbleType == 2 /*Item*/) {
                        object itemStringId = null;
                        if (bPair.bubbleData.TryGetValue("item", out itemStringId)) {
                            string itemId = (string)itemStringId;
                            // ItemGoal is a struct, so the dictionary hands back a copy; it must
                            // be stored again for the counts to stick.
                            if (itemTypeToQuantity.ContainsKey(itemId)) {
                                ItemGoal itemGoal = itemTypeToQuantity[itemId];
                                itemGoal.totalQuantity++;
                                if (levelNumber <= playerLevel) itemGoal.currentQuantity++;
                                itemTypeToQuantity[itemId] = itemGoal;
                                foundAnItem = true;
                            }
                            else {
                                ItemGoal itemGoal = new ItemGoal();
                                itemGoal.itemName = itemId;
                                itemGoal.totalQuantity = 1;
                                if (levelNumber <= playerLevel) itemGoal.currentQuantity = 1;
                                itemTypeToQuantity[itemId] = itemGoal;
                                foundAnItem = true;
                            }
                        }
                        else {
                            // Item bubbles with no item key pool under Unknown, which gains a
                            // total but never a current count.
                            if (itemTypeToQuantity.ContainsKey("Unknown")) {
                                ItemGoal itemGoal = itemTypeToQuantity["Unknown"];
                                itemGoal.totalQuantity++;
                                itemTypeToQuantity["Unknown"] = itemGoal;
                            }
                            else {
                                ItemGoal itemGoal = new ItemGoal();
                                itemGoal.itemName = "Unknown";
                                itemGoal.totalQuantity = 1;
                                itemTypeToQuantity["Unknown"] = itemGoal;
                            }
                        }
                    }
                }
                // Only keyed items set foundAnItem, so a level whose item bubbles all lack the key
                // is reported too.
                if (foundAnItem == false) {
                    LogIt.Error("MissionService", "Unable to find any item goals in level number " + levelNumber + " even though it is an item collect level. foundAnItem: " + foundAnItem);
                }
            }
            if (itemTypeToQuantity.Count <= 0) {
                LogIt.Error("MissionService", "Unable to find any item goals for mission " + missionId + ".");
            }
            ItemGoal[] itemGoals = new ItemGoal[itemTypeToQuantity.Count];
            int i = 0;
            foreach (var itemGoal in itemTypeToQuantity.Values) {
                itemGoals[i++] = itemGoal;
            }
            return itemGoals;
        }
    }
}
