/*
 * Opens the bonus-mission reward popup and, when it closes, records the active bonus mission as
 * finished. The id is read from activeBonusMissionId on entry. On close, the active mission, its
 * acceptance flag and its progress are cleared. The id is then added to completedBonusMissionIds
 * if it is not there yet, the data is saved, and the action finishes.
 */
using HutongGames.PlayMaker;
using System;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class UnlockBonusMissionRewardAction : CollectionAction
    {
        private BonusMissionRewardPopup m_currentPopup;
        private string m_bonusMissionId;

        public override void OnEnter()
        {
            base.OnEnter();

            m_currentPopup = popupService.GetPopup<BonusMissionRewardPopup>("BonusMissionRewardPopup");
            m_currentPopup.CloseEvent += HandleCloseEvent;

            // This action uses the info assigned in BonusMissionStartAction remember, no need to have two actions to do the same.
            m_bonusMissionId = saveService.playerData.activeBonusMissionId;
            popupService.OpenPopup(m_currentPopup);
        }

        private void HandleCloseEvent()
        {
            m_currentPopup.CloseEvent -= HandleCloseEvent;
            popupService.ClosePopup(m_currentPopup);

            //Update playerData
            MarkBonusMissionCompleteInPlayerData();

            Finish();
        }

        private void MarkBonusMissionCompleteInPlayerData()
        {
            LannodexPlayerData playerData = saveService.playerData;
            // The id captured on entry is compared with the current one; a difference is only
            // logged, and the captured id is still recorded as completed.
            if (playerData.activeBonusMissionId != m_bonusMissionId)
            {
                LogIt.Error("UnlockBonusMissionRewardAction", "Why are we completing a bonus mission that is not active?");
            }

            playerData.activeBonusMissionId = null;
            playerData.bonusMissionAccepted = false;
            playerData.bonusMissionProgress = 0;

            // A repeat id is logged instead of added, so this path never adds a duplicate.
            if (playerData.completedBonusMissionIds.Contains(m_bonusMissionId))
            {
                LogIt.Error("UnlockBonusMissionRewardAction", "How are we double unlocking rewards for bonus mission " + m_bonusMissionId);
            }
            else
            {
                playerData.completedBonusMissionIds.Add(m_bonusMissionId);
            }
            
            saveService.Save();
        }
    }
}
