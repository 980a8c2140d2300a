/*
 * Controls the reward slots placed under this object, showing those whose missions the save data
 * lists as completed. Awake caches the child BonusMissionReward components, and Start syncs their
 * visibility from the save service. UnlockReward and GetRewardForBonusMission both match the first
 * slot whose id is equal to the given one.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class BonusMissionRewardManager : MonoBehaviour
    {
        private BonusMissionReward[] rewards;

        [SerializeField] private LannodexSaveService m_saveService;

        private void Awake()
        {
            // By default GetComponentsInChildren skips inactive children, so slots under inactive
            // objects are never managed.
            rewards = GetComponentsInChildren<BonusMissionReward>();
        }

        private void Start()
        {
            // Runs in Start rather than Awake so the cached rewards array already exists.
            UpdateVisibleRewards();
        }

        void UpdateVisibleRewards()
        {
            List<string> completedBonusMissions = m_saveService.playerData.completedBonusMissionIds;

            for(int i = 0; i < rewards.Length; i++)
            {
                // Each slot is turned both on and off here: visible only if its id is in the
                // completed list.
                rewards[i].isOn = completedBonusMissions.Contains(rewards[i].bonusMissionId);
            }
        }


        /// <summary>
        /// Shows only the first matching slot and does not touch the save data. Null or empty ids
        /// and unknown ids are logged as errors and change nothing.
        /// </summary>
        public void UnlockReward(string bonusMissionId)
        {
            if (string.IsNullOrEmpty(bonusMissionId))
            {
                LogIt.Error("BonusMissionRewardManager", "UnlockReward received a null or empty bonusMissionId");
                return;
            }
			
            for(int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i].bonusMissionId == bonusMissionId)
                {
                    rewards[i].isOn = true;
                    return;
                }
            }

			LogIt.Error("BonusMissionRewardManager", "UnlockReward could not find a reward for bonusMissionId " + bonusMissionId);
        }

        /// <summary>
        /// Returns the sprite of the first slot with this id, even if that slot is hidden. It
        /// returns null with an error log when the id is empty or no slot matches.
        /// </summary>
        public Sprite GetRewardForBonusMission(string bonusMissionId)
        {
            if (string.IsNullOrEmpty(bonusMissionId))
            {
                LogIt.Error("BonusMissionRewardManager", "Cannot find a Sprite for a null or empty bonusMissionId.");
                return null;
            }

            for (int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i].bonusMissionId == bonusMissionId)
                {
                    return rewards[i].rewardSprite;
                }
            }

			LogIt.Error("BonusMissionRewardManager", "Could not find a Sprite for bonusMissionId " + bonusMissionId);
            return null;
        }
    }
}
