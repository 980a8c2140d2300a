/*
 * Builds the mission progress blurb: "Awesome Job!", a line break, then "Now find" and the
 * localized name of the creature the mission unlocks. It looks up the mission by id, then looks up
 * the unlocked id in the mivilin database. Each failed step logs an error and returns without
 * touching the blurb text.
 */
using QuameVio.Frameworks.Localization;

namespace QuameVio.Lannodex
{
	public class FindMivilinPopup : MissionProgressPopup
	{
        /// <summary>
        /// These keys are the English phrases themselves and are passed to Localization.GetText
        /// unchanged.
        /// </summary>
        private const string awesomeKey = "Awesome Job!";
        private const string nowFindKey = "Now find";

        protected override void DisplayBlurb(MissionPopupData data)
        {
            if (string.IsNullOrEmpty(data.missionId))
            {
                LogIt.Error("FindMivilinPopup", "null or empty missionId");
                return;
            }
            // The prefix is built here but written to the text only after the name lookup
            // succeeds.
            var newBlurb = Localization.GetText(awesomeKey) + "\n" + Localization.GetText(nowFindKey) + " ";
            var mission = m_missionDatabase.GetMissionInfo(data.missionId);
            if (mission != null)
            {
                var mivilinId = mission.unlocksMivilinId;
                if (string.IsNullOrEmpty(mivilinId))
                {
                    LogIt.Error("FindMivilinPopup", "Null or empty rewardMivilinId");
                    return;
                }
                MivilinData mivilinData;
                if (m_mivilinDatabase.TryGetData(mivilinId, out mivilinData))
                {
                    newBlurb += Localization.GetText(mivilinData.prettyName);
                    m_missionBlurbText.text = newBlurb;
                }
                else
                {
                    LogIt.Error("FindMivilinPopup", "null reward");
                }
            }
            else
            {
                // Reached when the mission lookup returned null. The blurb is left as it was.
                var error = "Null m_missionService on missionId " + data.missionId;
                LogIt.Error("FindMivilinPopup", error);
            }
        }
    }
}
