/*
 * Shows the bonus-mission offer on the HUD when there is an offer with an id, its data can be
 * found, and the offer is either not yet accepted or still short of quantityRequired. Every other
 * case only logs. Finish runs on every path, straight away, without waiting on the HUD.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class ShowBonusMissionIfAvailableAction : CollectionAction
    {
        public override void OnEnter()
        {
            ActiveBonusMission currentMissionOffer = bonusMissionService.GetMissionOffer();

            bool isMissionOffer = currentMissionOffer != null && !string.IsNullOrEmpty(currentMissionOffer.bonusMissionId);
            if (isMissionOffer)
            {
                BonusMissionData? missionData = bonusMissionService.GetBonusMissionData(currentMissionOffer.bonusMissionId);
                if (missionData.HasValue)
                {
                    // Example: accepted with progress 3 of 5 shows the offer, and accepted with
                    // progress 5 of 5 does not; an unaccepted offer shows at any progress.
                    bool showBonusMission = currentMissionOffer != null && (!currentMissionOffer.playerHasAccepted || currentMissionOffer.progress < missionData.Value.quantityRequired);
                    if (showBonusMission)
                    {
                        LogIt.Log(Time.frameCount + " Showing bonus mission " + currentMissionOffer);
                        hud.bonusMissionHud.ShowMissionOffer(currentMissionOffer);
                    }
                    else
                    {
                        LogIt.Log(Time.frameCount + " Not showing bonus mission because it is inactive.");
                    }
                }
                else
                {
                    LogIt.Log(Time.frameCount + " We received a null bonus mission.");
                }
            }
            else
            {
                LogIt.Log(Time.frameCount + " There was no active bonus mission to display.");
            }

            Finish();
        }
    }
}
