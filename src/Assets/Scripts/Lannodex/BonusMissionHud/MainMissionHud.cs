/*
 * Drives the mission button on the HUD. ShowMission and Deactivate show and hide it through an
 * animator flag, and UpdateProgressBar fills a meter from the mission service's item goals. A
 * click opens a progress popup, or a find-mivilin popup once every item level has been passed.
 * Opening a popup blocks play and all input; the popup's play, close and outro-end events then
 * restore them in turn. m_currentlyShowingPopup holds the open popup until its outro ends.
 */
using System;

using DG.Tweening;

using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;

using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
    public class MainMissionHud : MonoBehaviour, IPlayOkComponent {
        

        /// <summary>
        /// Raised from ClosePopup, after the popup has been handed back to the popup service.
        /// </summary>
        public event Action MissionPopupClosed;


        [SerializeField]
        private Animator m_animator;
        /// <summary>
        /// Animator bool that the on property reads and writes; it is the only record of whether
        /// the HUD is shown.
        /// </summary>
        private const string animatorKey = "PopOn";

        [SerializeField]
        private MivilinDatabase m_mivilinDatabase;

        [SerializeField]
        private MissionDatabase m_missionDatabase;

        [SerializeField]
        private PopupService m_popupService;

        [SerializeField]
        private LannodexSaveService m_saveService;

        [SerializeField]
        private MissionService m_missionService;

        [SerializeField]
        private Transform m_missionButtonTransform;

        [SerializeField]
        private UIImagerFillMeter m_progressBar;

        [SerializeField]
        private CollectionHudManager m_hud;

        [SerializeField]
        private Transform m_mivilinUnlockOriginTransform;

        [SerializeField]
        private RectTransform m_missionPopupTarget;
        public RectTransform missionPopupTarget { get { return m_missionPopupTarget; } }

        /// <summary>
        /// Mission whose data fills the next popup; Deactivate clears it, and it is fetched again
        /// from the mission service when needed.
        /// </summary>
        private MissionInfo m_currentlyDisplayingMission;
        /// <summary>
        /// Popup currently open; set when one opens and cleared only when its outro ends, so
        /// opening another before then logs an error.
        /// </summary>
        private MissionProgressPopup m_currentlyShowingPopup;

        public Transform mivilinUnlockOriginTransform {
            get { return m_mivilinUnlockOriginTransform; }
            set { m_mivilinUnlockOriginTransform = value; }
        }

        /// <summary>
        /// False from a HUD click until the popup closes, telling callers of IsPlayOk that play
        /// should wait.
        /// </summary>
        private bool isPlayOk = true;
        public bool IsPlayOk() {
            return isPlayOk;
        }

        /// <summary>
        /// A null mission hides and disables the HUD instead of showing an empty one.
        /// </summary>
        public void ShowMission(MissionInfo mInfo) {
            if (mInfo == null) {
                Deactivate();
                return;
            }
            m_currentlyDisplayingMission = mInfo;

            on = true;
            this.enabled = true;
        }

        /// <summary>
        /// Fill is current over total from GetAllItemsProgress. With instant set, the bar jumps
        /// with no effect and the callback is never called. Otherwise the bar shakes for the
        /// meter's transition time, and the callback runs when that shake ends, only if current
        /// equals total.
        /// </summary>
        public void UpdateProgressBar(bool instant, Action missionCompletedCallback = null) {
            int current, total;
            GetAllItemsProgress(out current, out total);
            // Total starts at 1 and grows with each goal's total, so it is never zero while goal
            // totals are positive.
            float fill = (float)current / (float)total;

            if (instant) {
                m_progressBar.hasTransitionEffect = false;
            }
            else {
                m_progressBar.hasTransitionEffect = true;
                m_progressBar.transform.DOShakeRotation(m_progressBar.transitionDuration).OnComplete(() => {
                    if (current == total && missionCompletedCallback != null) {
                        missionCompletedCallback.Invoke();
                    }
                });
            }

            m_progressBar.fillAmount = fill;
        }

        #region View Stuff
        /// <summary>
        /// Ignored while OTHER input is locked. Otherwise it blocks play and every input, which
        /// stay blocked until the popup's play button or outro end calls InputLocker.Reset.
        /// </summary>
        public void HandleMissionHudClicked() {
            if (InputLocker.IsLocked(InputLocker.Inputs.OTHER)) {
                return;
            }

            isPlayOk = false;
            InputLocker.allowedInputs = InputLocker.Inputs.NONE;

            if (allItemsCollected) {
                OpenFindMivilinPopup();
            }
            else {
                OpenMissionProgressPopup();
            }
        }

        /// <summary>
        /// Builds a one-goal popup for the mivilin the mission unlocks. If no mission is known yet,
        /// it asks the mission service; a mission that is still null leaves the item name, blurb
        /// and id unset.
        /// </summary>
        private void OpenFindMivilinPopup() {
            if (m_currentlyDisplayingMission == null) {
                m_currentlyDisplayingMission = m_missionService.GetCurrentMissionInfo();
            }

            if (m_currentlyShowingPopup != null) {
                LogIt.Error("BonusMissionHud", "OpenBonusMissionPopup sees there is already a popup assigned to m_currentlyShowingPopup");
            }

            m_currentlyShowingPopup = m_popupService.GetPopup<FindMivilinPopup>("FindMivilinPopup");
            // Removing before adding keeps each handler attached once when GetPopup hands back a
            // popup it handed out before.
            m_currentlyShowingPopup.CloseEvent -= ClosePopup;
            m_currentlyShowingPopup.CloseEvent += ClosePopup;

            m_currentlyShowingPopup.PlayEvent -= HandlePopupPlayEvent;
            m_currentlyShowingPopup.PlayEvent += HandlePopupPlayEvent;

            m_currentlyShowingPopup.OutroEndEvent -= HandlePopupOutroEndEvent;
            m_currentlyShowingPopup.OutroEndEvent += HandlePopupOutroEndEvent;

            MissionPopupData data = new MissionPopupData();
            data.itemGoals = GetFindMivilinItemGoal();
            if (m_currentlyDisplayingMission != null) {
                data.localizedBlurb = Localization.GetText(m_currentlyDisplayingMission.missionStartBlurb);
                data.missionId = m_currentlyDisplayingMission.missionId;
            }
            m_currentlyShowingPopup.PopulateMissionData(data);

            m_popupService.OpenPopup(m_currentlyShowingPopup);

            m_currentlyShowingPopup.StartAnimationForMissionPopup(m_missionButtonTransform);
        }
        /// <summary>
        /// Unlike the find-mivilin path, this always fetches the current mission again and fills
        /// the popup with its per-item goals, so a current mission must exist.
        /// </summary>
        public void OpenMissionProgressPopup() {
            if (m_currentlyShowingPopup != null) {
                LogIt.Error("BonusMissionHud", "OpenBonusMissionPopup sees there is already a popup assigned to m_currentlyShowingPopup");
            }

            m_currentlyShowingPopup = m_popupService.GetPopup<MissionProgressPopup>("MissionProgressPopup");
            m_currentlyShowingPopup.CloseEvent -= ClosePopup;
            m_currentlyShowingPopup.CloseEvent += ClosePopup;

            m_currentlyShowingPopup.PlayEvent -= HandlePopupPlayEvent;
            m_currentlyShowingPopup.PlayEvent += HandlePopupPlayEvent;

            m_currentlyShowingPopup.OutroEndEvent -= HandlePopupOutroEndEvent;
            m_currentlyShowingPopup.OutroEndEvent += HandlePopupOutroEndEvent;

            m_currentlyDisplayingMission = m_missionService.GetCurrentMissionInfo();
            MissionPopupData data = new MissionPopupData();
            data.itemGoals = m_missionService.GetItemGoals(m_currentlyDisplayingMission.missionId);
            data.localizedBlurb = Localization.GetText(m_currentlyDisplayingMission.missionStartBlurb);
            data.missionId = m_currentlyDisplayingMission.missionId;
            m_currentlyShowingPopup.PopulateMissionData(data);

            m_popupService.OpenPopup(m_currentlyShowingPopup);

            m_currentlyShowingPopup.StartAnimationForMissionPopup(m_missionButtonTransform);
        }

        
        /// <summary>
        /// Last step of a popup's lifetime. ClosePopup leaves this handler attached, so the
        /// reference stays set through the outro and is cleared only here, together with the input
        /// lock.
        /// </summary>
        private void HandlePopupOutroEndEvent(IPopup popup) {
            m_currentlyShowingPopup.OutroEndEvent -= HandlePopupOutroEndEvent;
            m_currentlyShowingPopup = null;
            InputLocker.Reset();
        }

        /// <summary>
        /// True once the player has passed the mission's last item level; on click this selects the
        /// find-mivilin popup.
        /// </summary>
        public bool allItemsCollected {
            get {
                return m_missionService.GetAllItemsAreCollected();
            }
        }

        /// <summary>
        /// A single goal at 0 of 1, named by the mivilin the mission unlocks; the name stays null
        /// when no mission is known.
        /// </summary>
        private ItemGoal[] GetFindMivilinItemGoal() {
            ItemGoal itemGoal = new ItemGoal();
            itemGoal.currentQuantity = 0;
            itemGoal.totalQuantity = 1;
            if (m_currentlyDisplayingMission != null) {
                itemGoal.itemName = m_currentlyDisplayingMission.unlocksMivilinId;
            }
            return new ItemGoal[] {
                itemGoal
            };
        }

        /// <summary>
        /// Sums current and total over the current mission's goals. The extra 1 in the total is
        /// matched by an extra 1 in current only while a mission npc is still waiting to be
        /// awarded. Example: goals shell 2/2 and pearl 1/1 give current 3 and total 4; with an npc
        /// pending, current becomes 4 and the bar is full.
        /// </summary>
        private void GetAllItemsProgress(out int current, out int total) {
            ItemGoal[] goals = m_missionService.GetItemGoals(m_missionService.GetCurrentMissionInfo().missionId);
            current = 0;
            int t = 1;//Give it a one to have at least something to do.
            foreach (ItemGoal goal in goals) {
                current += goal.currentQuantity;
                t += goal.totalQuantity;
            }
            if (string.IsNullOrEmpty(m_saveService.playerData.missionNpcNotYetAwarded) == false) {
                current++;
            }
            total = t;
        }
        #endregion View Stuff

        #region Popup Handling
        /// <summary>
        /// ClosePopup runs first, restoring isPlayOk and raising MissionPopupClosed; input is then
        /// unlocked before the HUD manager starts gameplay.
        /// </summary>
        private void HandlePopupPlayEvent() {
            ClosePopup();

            InputLocker.Reset();

            m_hud.HandleGameplayRequested();
        }

        /// <summary>
        /// Detaches the close and play handlers and closes the popup, but keeps the outro handler
        /// and the reference so HandlePopupOutroEndEvent can finish once the outro ends.
        /// </summary>
        private void ClosePopup() {
            this.isPlayOk = true;
            m_currentlyShowingPopup.CloseEvent -= ClosePopup;
            m_currentlyShowingPopup.PlayEvent -= HandlePopupPlayEvent;
            m_popupService.ClosePopup(m_currentlyShowingPopup);

            if (MissionPopupClosed != null) {
                MissionPopupClosed.Invoke();
            }
        }
        #endregion

        /// <summary>
        /// Clears the mission, drops the animator flag and disables the component.
        /// </summary>
        private void Deactivate() {
            Debug.Log(Time.frameCount + " Deactivating BonusMissionHud");
            m_currentlyDisplayingMission = null;
            on = false;
            this.enabled = false;
        }

        /// <summary>
        /// Reads and writes the animator parameter directly, so the shown state is whatever the
        /// animator holds.
        /// </summary>
        private bool on {
            get {
                return m_animator.GetBool(animatorKey);
            }
            set {
                m_animator.SetBool(animatorKey, value);
            }
        }
    }
}
