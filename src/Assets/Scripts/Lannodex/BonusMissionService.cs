/*
 * Reads the player's bonus mission state from save data and checks it against the bonus mission
 * database. Completion needs an accepted, active mission that the database knows, with saved
 * progress at or above its required quantity. GetMissionOffer logs a warning and returns null.
 * CreateNewMissionOffer picks a random eligible mission and writes it into the given player data,
 * and GetExistingMissionOffer rebuilds an offer from those same saved fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Lannodex {
    public class BonusMissionService : MonoBehaviour {
        [SerializeField]
        private BonusMissionDatabase m_bonusMissionDatabase;

        [SerializeField]
        private MivilinDatabase m_mivilinDatabase;

        [SerializeField]
        private LannodexSaveService m_saveService;


        #region API
        /// <summary>
        /// Example: quantityRequired 10 with saved progress 10 is complete, and 9 is not; any
        /// missing piece before that check returns false.
        /// </summary>
        public bool currentMissionIsComplete {
            get {
                if (m_saveService.playerData.bonusMissionAccepted == false)
                    // You never accepted the mission.
                    return false;

                string activeBonusMissionId = m_saveService.playerData.activeBonusMissionId;
                if (string.IsNullOrEmpty(activeBonusMissionId)) {
                    // We don't have an active mission.
                    return false;
                }

                BonusMissionData? bonusMissionData = m_bonusMissionDatabase.GetMissionInfo(activeBonusMissionId);
                if (bonusMissionData.HasValue == false) {
                    // Why do we have an activeBonusMissionId that doesn't exist?
                    return false;
                }
                BonusMissionData bMissionData = bonusMissionData.GetValueOrDefault();

                int quantityRequired = bMissionData.quantityRequired;
                int bMissionProgress = m_saveService.playerData.bonusMissionProgress;
                // Are we complete?
                return bMissionProgress >= quantityRequired;
            }
        }

        /// <summary>
        /// True as soon as an id is stored, whether or not the mission was accepted.
        /// </summary>
        public bool missionIsInProgress {
            get {
                return string.IsNullOrEmpty(m_saveService.playerData.activeBonusMissionId) == false;
            }
        }
        #endregion API
        #region Mivilin
        /// <summary>
        /// Passes the database's nullable result straight through.
        /// </summary>
        internal BonusMissionData? GetBonusMissionData(string bonusMissionId) {
            return m_bonusMissionDatabase.GetMissionInfo(bonusMissionId);
        }
        #endregion Mivilin


        #region View API

        public ActiveBonusMission GetMissionOffer() {
            Debug.LogWarning("Bonus missions are deactivated for Geo!");
            return null;
        }
        #endregion View API

        /// <summary>
        /// Drops missions the player has completed and those whose giver is not among the npcs
        /// collected by the current level. It walks backwards so RemoveAt doesn't shift entries not
        /// yet visited. One of the remaining missions is chosen uniformly, since the int
        /// Random.Range excludes its upper bound. It is stored as active and unaccepted, with zero
        /// progress and an expiry seven days from now, then saved. Returns null and saves nothing
        /// when no missions remain.
        /// </summary>
        private ActiveBonusMission CreateNewMissionOffer(LannodexPlayerData pData) {
            Debug.LogWarning("We should probably add logic to prevent a failed or skipped mission from being picked again right away!");

            BonusMissionData[] allBonusMissions = m_bonusMissionDatabase.GetAllMissionInfo();
            List<BonusMissionData> availableBonusMissions = new List<BonusMissionData>(allBonusMissions);
            List<string> completedBonusMissionIds = m_saveService.playerData.completedBonusMissionIds;

            for (int i = availableBonusMissions.Count - 1; i >= 0; i--) {
                // Remove the bonusMissions that we already completed.
                BonusMissionData bonusMissionData = availableBonusMissions[i];
                string bonusMissionId = bonusMissionData.bonusMissionId;
                if (completedBonusMissionIds.Contains(bonusMissionId)) {
                    availableBonusMissions.RemoveAt(i);
                    continue;
                }

                // Remove the bonusMissions whose npc hasn't been collected yet.
                int level = m_saveService.playerData.highestLevelCompletedIndex + 1;
                List<string> unlockedLannodexSortedByRole = m_mivilinDatabase.GetCollectedNpcIds(level);
                if (unlockedLannodexSortedByRole.Contains(availableBonusMissions[i].giverMivilinId) == false) {
                    availableBonusMissions.RemoveAt(i);
                    continue;
                }
            }

            // If we have missions left, pick one randomly.
            if (availableBonusMissions.Count > 0) {
                BonusMissionData picked = availableBonusMissions[UnityEngine.Random.Range(0, availableBonusMissions.Count)];
                string bonusMissionId = picked.bonusMissionId;
                DateTimeOffset expiration = DateTimeOffset.Now + new TimeSpan(7, 0, 0, 0);
                ActiveBonusMission newMission = new ActiveBonusMission(bonusMissionId, expiration);

                Debug.Log(Time.frameCount + " Assigning new bonus mission an expiration date of " + newMission.expiration);

                // Save it to player data
                pData.activeBonusMissionId = bonusMissionId;
                pData.bonusMissionAccepted = false;
                pData.bonusMissionEndDateTimeOffset = expiration;
                pData.bonusMissionProgress = 0;

                m_saveService.Save();

                return newMission;
            }
            
            return null;
        }

        /// <summary>
        /// Returns null when no bonus mission id is stored; otherwise the offer carries over the
        /// saved expiry, progress and accepted flag.
        /// </summary>
        private ActiveBonusMission GetExistingMissionOffer(LannodexPlayerData pData) {
            if (string.IsNullOrEmpty(pData.activeBonusMissionId)) {
                return null;
            }

            return new ActiveBonusMission(pData.activeBonusMissionId, pData.bonusMissionEndDateTimeOffset, pData.bonusMissionProgress, pData.bonusMissionAccepted);
        }
    }
}
