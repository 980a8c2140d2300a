/*
 * Shows the on-screen badge and countdown for the currently offered bonus mission, and opens the
 * mission popup when the badge is clicked. ShowMissionOffer stores the mission, raises the
 * Animator's PopOn flag and enables the component so Update ticks the timer. When the time runs
 * out, Update records the failure once in PlayerPrefs, sends analytics and bumps a per-mission
 * retry count, then calls Deactivate. While the popup is open, IsPlayOk returns false. Accepting
 * the mission writes a flag to the save service and saves it.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class BonusMissionHud : MonoBehaviour, IPlayOkComponent
    {
        [SerializeField] private Animator m_animator;

        [SerializeField] private Text m_timerText;

        [SerializeField] private Transform m_mivilinAnimParent;
        [SerializeField] private MivilinDatabase m_mivilinDatabase;
        [SerializeField] private BonusMissionDatabase m_bonusMissionDatabase;

        // Members of the global scripting environment
        [SerializeField] private PopupService m_popupService;
        [SerializeField] private LannodexSaveService m_saveService;

        /// <summary>
        /// Animator bool parameter that the on property reads and writes; true shows the badge.
        /// </summary>
        private const string animatorKey = "PopOn";

        bool on
        {
            get { return m_animator.GetBool(animatorKey); }
            set { m_animator.SetBool(animatorKey, value); }
        }

        private ActiveBonusMission m_currentlyDisplayingMission;
        private GameObject m_mivilinAnim;

        private BonusMissionPopup m_currentlyShowingPopup;

		/// <summary>
		/// Cleared when the popup opens and restored when it closes, so IsPlayOk tells other
		/// components whether play may go on.
		/// </summary>
		private bool isPlayOk = true;
		public bool IsPlayOk()
        {
			return isPlayOk;
        }



		/// <summary>
		/// A null mission has the same effect as Deactivate, so callers can pass null to hide the
		/// HUD.
		/// </summary>
		public void ShowMissionOffer(ActiveBonusMission bData)
        {
            if (bData == null)
            {
                LogIt.Log( Time.frameCount + " BonusMissionHud is Deactivate()ing because ShowMissionOffer received a null bData.");
                Deactivate();
                return;
            }

            m_currentlyDisplayingMission = bData;
            on = true;
            // Turning the component on is what lets Update run the countdown; Deactivate turns it
            // back off.
            enabled = true;

            InstantiateMivilinAnim(bData);
        }

        private void InstantiateMivilinAnim(ActiveBonusMission activeData)
        {
            // Only looks the mission up in the database. On a miss it clears the animation
            // reference.
            var bgData = m_bonusMissionDatabase.GetMissionInfo(activeData.bonusMissionId);
            if (bgData != null)
            {
                BonusMissionData data = bgData.Value;

                LogIt.Error("BonusMissionHUD", "BonusMissionHud no longer loads animations properly! Use the CollectionNpcAnimationLoader please.");
            }
            else
            {
                m_mivilinAnim = null;
            }
        }

        public void AnnounceBonusMissionHudClicked()
        {
            OpenBonusMissionPopup();

            // Analytic, quick access event to see how many people are accessing the popup.
            Sony.Analytics.DDNA_Basic_Event("collection_bonusMissionButton");
        }

        /// <summary>
        /// Subscribes to the popup's close and accept events. CloseBonusMissionPopup removes the
        /// same two handlers, so each open must be paired with a close before the next one. A
        /// second open only logs an error and then replaces the reference.
        /// </summary>
        private void OpenBonusMissionPopup()
        {
            if (m_currentlyShowingPopup != null)
            {
                LogIt.Error("BonusMissionHud", "OpenBonusMissionPopup sees there is already a popup assigned to m_currentlyShowingPopup");
            }

			isPlayOk = false;

            m_currentlyShowingPopup = m_popupService.GetPopup<BonusMissionPopup>("BonusMissionPopup");
            m_currentlyShowingPopup.CloseEvent += CloseBonusMissionPopup;
            m_currentlyShowingPopup.AcceptMissionEvent += AcceptBonusMission;

            // The popup receives a null sprite for the giver animation.
            Sprite defaultMivilinAnim = null;
            m_currentlyShowingPopup.DisplayBonusMission(m_currentlyDisplayingMission, defaultMivilinAnim);

            // The popup is filled with the mission before it is shown.
            m_popupService.OpenPopup(m_currentlyShowingPopup);

        }

        private void CloseBonusMissionPopup()
        {
			isPlayOk = true;

            m_currentlyShowingPopup.CloseEvent -= CloseBonusMissionPopup;
            m_currentlyShowingPopup.AcceptMissionEvent -= AcceptBonusMission;

            m_popupService.ClosePopup(m_currentlyShowingPopup);
            m_currentlyShowingPopup = null;
        }

        /// <summary>
        /// Marks the mission accepted in the saved player data and writes the save straight away.
        /// It then sends an accepted analytics event with progress 0 and the required quantity, but
        /// only if the definition is found. It does not close the popup.
        /// </summary>
        private void AcceptBonusMission()
        {
			Sony.SonyGames.FireInAppMessageTrigger("iam.bonusMissionAccepted", null);

			m_saveService.playerData.bonusMissionAccepted = true;
			m_saveService.Save(null);

            var bonusMission = m_bonusMissionDatabase.GetMissionInfo(m_currentlyDisplayingMission.bonusMissionId);
            if (bonusMission != null)
            {
                var data = bonusMission.Value;
                Sony.Analytics.DDNA_BonusMission_Event(m_currentlyDisplayingMission.bonusMissionId, BonusMissionEffector.ACCEPTED, 0, data.quantityRequired);
            }
        }

        /// <summary>
        /// Runs each frame while the component is enabled. Without a current mission it shuts
        /// itself off at once.
        /// </summary>
        void Update()
        {
            if (m_currentlyDisplayingMission == null)
            {
                LogIt.Log( Time.frameCount + " Deactivating BonusMissionHud because m_currentlyDisplayingMission is null.");
                Deactivate();
                return;
            }

            // Counts down against the local clock. For example, an expiration of 12:00:00 checked
            // at 11:58:30 leaves 90 seconds, which is shown as text.
            var timeLeft = m_currentlyDisplayingMission.expiration - DateTimeOffset.Now;
            // Zero or negative ticks count as expired.
            if (timeLeft.Ticks > 0)
            {
                m_timerText.text = timeLeft.ToPrettyString();
            }
            else
            {
                // The PlayerPrefs flag makes the failure bookkeeping run once. Nothing in this
                // class resets it, so later expirations skip this block until other code clears
                // the flag.
                if (PlayerPrefs.GetInt("didFailCurrentBonusMission") == 0)
                {
                    PlayerPrefs.SetInt("didFailCurrentBonusMission", 1);
                    // This will only be called once per bonus mission.
					Sony.SonyGames.FireInAppMessageTrigger("iam.bonusMissionFailed", null);

                    var bonusMission = m_bonusMissionDatabase.GetMissionInfo(m_currentlyDisplayingMission.bonusMissionId);
                    if (bonusMission != null)
                    {
                        var data = bonusMission.Value;
                        Sony.Analytics.DDNA_BonusMission_Event(m_currentlyDisplayingMission.bonusMissionId, BonusMissionEffector.FAILED, m_currentlyDisplayingMission.progress, data.quantityRequired);
                    }

                    // Retry count is stored per mission under the id plus a suffix and starts at
                    // 0. For example, 2 becomes 3 on this failure.
                    int retryAmount = PlayerPrefs.GetInt(m_currentlyDisplayingMission.bonusMissionId + "_retryAmount", 0);
                    PlayerPrefs.SetInt(m_currentlyDisplayingMission.bonusMissionId + "_retryAmount", retryAmount + 1);
                }

                // Deactivate runs on every expired frame, whether or not the one-time block ran.
                LogIt.Log( Time.frameCount + " Deactivating BonusMissionHud because player did not complete in time. The mission expired at " + m_currentlyDisplayingMission.expiration + ". It is now " + DateTimeOffset.Now);
                Deactivate();
                return;
            }
        }

        /// <summary>
        /// Hides the badge and clears the timer text and the mission. Disabling the component stops
        /// Update from running until ShowMissionOffer enables it again.
        /// </summary>
        private void Deactivate()
        {
			LogIt.Log( Time.frameCount + " Deactivating BonusMissionHud" );
			
            m_timerText.text = string.Empty;
            m_currentlyDisplayingMission = null;
            on = false;
            enabled = false;

            if (m_mivilinAnim != null)
            {
                Destroy(m_mivilinAnim);
                m_mivilinAnim = null;
            }
        }
    }

}
