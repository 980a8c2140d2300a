/*
 * Close popup that shows the id of the mission assigned through missionInfo.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class MissionCompletePopup : ClosePopup
	{
        [SerializeField]
        private Text m_missionId;

        private MissionInfo m_missionInfo;

        public MissionInfo missionInfo
        {
            get
            {
                return m_missionInfo;
            }

            set
            {
                // Assigning a mission updates the label at once with the raw mission id.
                m_missionInfo = value;
                m_missionId.text = m_missionInfo.missionId;
            }
        }

    }
}
