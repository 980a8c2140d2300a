/*
 * Plays a one-time cinematic while highestLevelCompletedIndex is 0 and MIVILIN_MOVE_FTUE_KEY is
 * not yet in completedFtues; otherwise the action finishes at once. The key is saved as completed
 * before the cinematic starts, so the cinematic is not replayed even if the player never reaches
 * its end. The action stays running until the popup's DoneEvent fires, when HandleDoneEvent
 * unsubscribes, closes the popup and finishes.
 */
using HutongGames.PlayMaker;
using System;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class MivilinMoveFTUEAction : CollectionAction
    {
        public const string MIVILIN_MOVE_FTUE_KEY = "MIVILIN_MOVE_FTUE_KEY";

        private CinematicPopup m_dialoguePopup;

        public override void OnEnter()
        {
            base.OnEnter();

            // Check for main mission.
            if (saveService.playerData.highestLevelCompletedIndex == 0)
            {
                // Check if the FTUE has been done already
                bool ftueCompleted = saveService.playerData.completedFtues.Contains(MIVILIN_MOVE_FTUE_KEY);

                // If not start the FTUE
                if (!ftueCompleted)
                {
                    if (!saveService.playerData.completedFtues.Contains(MIVILIN_MOVE_FTUE_KEY))
                    {
                        saveService.playerData.completedFtues.Add(MIVILIN_MOVE_FTUE_KEY);
                        saveService.Save();
                    }

                    CinematicData cinematicData = cinematicDatabase.GetCinematicData("PapaMivilinFTUE_MoveMivilin");
                    m_dialoguePopup = popupService.GetPopup<CinematicPopup>("CinematicPopup");
                    m_dialoguePopup.DoneEvent += HandleDoneEvent;
                    m_dialoguePopup.RunCinematic(cinematicData);
                    popupService.OpenPopup(m_dialoguePopup);
					Sony.Analytics.DDNA_Tutorial_Event("mivilinMoveFTUE");
                }
                else
                {
                    Finish();
                }
            }
            else
            {
                Finish();
            }
        }

        private void HandleDoneEvent()
        {
            // Unsubscribes so a later DoneEvent on this popup does not finish the action twice.
            m_dialoguePopup.DoneEvent -= HandleDoneEvent;
            popupService.ClosePopup(m_dialoguePopup);
            Finish();
        }
    }
}
