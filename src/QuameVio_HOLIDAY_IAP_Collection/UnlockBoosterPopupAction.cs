/*
 * Shows a one-time popup for the booster that unlocks at the level the player is about to play,
 * then finishes when the popup is confirmed. Each booster type has its own PlayerPrefs flag. The
 * flag is set and saved as soon as the popup opens, so the popup is not shown again even if the
 * game ends before confirmation.
 */
using System.Collections.Generic;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    public class UnlockBoosterPopupAction : CollectionAction
    {		
        private static readonly Dictionary<BoosterType, string> PLAYER_PREF_KEYS = new Dictionary<BoosterType, string>()
        {
            { BoosterType.Aimline, "AIMLINE_UNLOCK_POPUP_FTUE" },
            { BoosterType.RainbowBubble, "RAINBOW_UNLOCK_POPUP_FTUE" },
            { BoosterType.QueueExtend, "QUEUEEXTEND_UNLOCK_POPUP_FTUE" },
            { BoosterType.SuperFill, "SUPERFILL_UNLOCK_POPUP_FTUE" },
            { BoosterType.MoreBubbles, "MOREBUBBLES_UNLOCK_POPUP_FTUE" },
        };

        private NewBoosterUnlockedPopup m_newBoosterPopup = null;

        public override void OnEnter()
        {
            base.OnEnter();
			
            // Example: highestLevelCompletedIndex 4 gives level 5, and the booster whose unlock
            // level is 5 is checked.
            int currentLevel = saveService.playerData.highestLevelCompletedIndex + 1;
            BoosterType unlockType = boosterDatabase.GetBoosterTypeByUnlockLevel(currentLevel);
            string playerPrefsKey;
            // BoosterType.None, a type missing from PLAYER_PREF_KEYS, or a flag already set to 1
            // finishes straight away without a popup.
            if (unlockType != BoosterType.None && (PLAYER_PREF_KEYS.TryGetValue(unlockType, out playerPrefsKey)) && PlayerPrefs.GetInt(playerPrefsKey, 0) == 0)
            {
                ShowUnlockPopup(unlockType, playerPrefsKey);
            }
            else
            {
                Finish();
            }
        }

        private void ShowUnlockPopup(BoosterType unlockType, string playerPrefsKey)
        {
            m_newBoosterPopup = popupService.GetPopup<NewBoosterUnlockedPopup>("NewBoosterPopup");
            m_newBoosterPopup.UpdateInfo(unlockType);
            m_newBoosterPopup.ConfirmEvent += HandleClosePopup;
            LogIt.LogFormat("Attempting to open {0} popup.", unlockType.ToString());
            popupService.OpenPopup(m_newBoosterPopup);

            PlayerPrefs.SetInt(playerPrefsKey, 1);
            PlayerPrefs.Save();
        }

        private void HandleClosePopup()
        {
            m_newBoosterPopup.ConfirmEvent -= HandleClosePopup;
            popupService.ClosePopup(m_newBoosterPopup);
            Finish();
        }
    }
}
