/*
 * Shows the current mission on the main mission HUD and refreshes its progress bar, or only logs
 * when there is no current mission; either way it finishes straight away.
 */
using UnityEngine;
using QuameVio.BubbleShooter;
using HutongGames.PlayMaker;

namespace QuameVio.Lannodex
{
    [ActionCategory("Collection")]
    public class ShowMissionTabIfAvailableAction : CollectionAction
    {
        public override void OnEnter()
        {
            MissionInfo mInfo = missionService.GetCurrentMissionInfo();

            if (mInfo != null)
            {
                LogIt.Log(Time.frameCount + " Opening MissionTab for mission id " + mInfo.missionId);

                hud.mainMissionHud.ShowMission(mInfo);
                // No completion callback is passed here, unlike TapMysteryMivilinAction.
                hud.mainMissionHud.UpdateProgressBar(true, null);
            }
            else
            {
                LogIt.Log(Time.frameCount + " Not showing Mission Tab because mInfo is null.");
            }

            Finish();
        }
    }
}
