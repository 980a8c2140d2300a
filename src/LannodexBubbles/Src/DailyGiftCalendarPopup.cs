/*
 * Shows a seven-day gift calendar. Assigning dailyGiftDay turns groups of per-day images on or off
 * and picks which of two day-seven gift objects is visible. The day count wraps every seven, so a
 * streak of any length maps onto one week of slots. The setter reads isMivilinLilyUnlocked, so
 * that flag has to be set first.
 */
using UnityEngine;
using UnityEngine.UI;

using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
	public class DailyGiftCalendarPopup : ClosePopup
	{
        [SerializeField]
        public Image[] m_dayOneImages;
        [SerializeField]
        public Image[] m_dayTwoImages;
        [SerializeField]
        public Image[] m_dayThreeImages;
        [SerializeField]
        public Image[] m_dayFourImages;
        [SerializeField]
        public Image[] m_dayFiveImages;
        [SerializeField]
        public Image[] m_daySixImages;
        [SerializeField]
        public Image[] m_daySevenImages;
        [SerializeField]
        private GameObject m_gift7Object;
        [SerializeField]
        private GameObject m_mivilinLilyGift7Object;

        /// <summary>
        /// Hidden from the Inspector and read only inside the dailyGiftDay setter. Changing it has
        /// no visible effect until dailyGiftDay is assigned again.
        /// </summary>
        [HideInInspector]
        public bool isMivilinLilyUnlocked;

        private int m_dailyGiftDay;
        public int dailyGiftDay
        {
            get
            {
                return m_dailyGiftDay;
            }

            set
            {
                Debug.Log("DailyGiftCalendarPopup got dailyGiftDay " + value); 
                m_dailyGiftDay = value;
                // Wraps non-negative days to 0..6: 9 gives 2 and 14 gives 0. A remainder of 0
                // counts as a full week, so every group below is shown. A negative day gives a
                // negative remainder and hides every group.
                var normalizedGiftDay = m_dailyGiftDay % 7;

                for (var i = 0; i < m_dayOneImages.Length; i++)
                {
                    // With a remainder of 3, the day one to day three groups are shown and the day
                    // four to day seven groups are hidden.
                    m_dayOneImages[i].gameObject.SetActive(normalizedGiftDay >= 1 || normalizedGiftDay == 0);
                }
                for (var i = 0; i < m_dayTwoImages.Length; i++)
                {
                    m_dayTwoImages[i].gameObject.SetActive(normalizedGiftDay >= 2 || normalizedGiftDay == 0);
                }
                for (var i = 0; i < m_dayThreeImages.Length; i++)
                {
                    m_dayThreeImages[i].gameObject.SetActive(normalizedGiftDay >= 3 || normalizedGiftDay == 0);
                }
                for (var i = 0; i < m_dayFourImages.Length; i++)
                {
                    m_dayFourImages[i].gameObject.SetActive(normalizedGiftDay >= 4 || normalizedGiftDay == 0);
                }
                for (var i = 0; i < m_dayFiveImages.Length; i++)
                {
                    m_dayFiveImages[i].gameObject.SetActive(normalizedGiftDay >= 5 || normalizedGiftDay == 0);
                }
                for (var i = 0; i < m_daySixImages.Length; i++)
                {
                    m_daySixImages[i].gameObject.SetActive(normalizedGiftDay >= 6 || normalizedGiftDay == 0);
                }
                for (var i = 0; i < m_daySevenImages.Length; i++)
                {
                    // The remainder never reaches 7, so the day-seven images appear only when the
                    // remainder is 0.
                    m_daySevenImages[i].gameObject.SetActive(normalizedGiftDay >= 7 || normalizedGiftDay == 0);
                }
                // Exactly one of the two day-seven gift objects ends up active. The regular gift
                // shows when the flag is set, and the other one shows otherwise.
                if (isMivilinLilyUnlocked)
                {
                    m_mivilinLilyGift7Object.SetActive(false);
                    m_gift7Object.SetActive(true);
                }
                else
                {
                    m_mivilinLilyGift7Object.SetActive(true);
                    m_gift7Object.SetActive(false);
                }
            }
        }
    }
}
