/*
 * Runs the level-win popup: on intro it resets the mission bars, plays the victory sound and later
 * resumes the background music, then animates each item gained this level flying from the gameplay
 * HUD icon into one of two mission progress bars. A Mivilin objective ends with its bar icon
 * enlarged at the centre and a collect button popping in. Callers set itemProgress, the gameplay
 * HUD and DailyGiveActive before the intro plays; the bars are created once in Awake. Clicks only
 * raise the Close, Share, Next and Collect events, and m_isUnlockSequenceAnimating makes Share
 * clicks ignored until the sequence settles.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using DG.Tweening;
using UnityEngine.SceneManagement;
using QuameVio;
using Debug = UnityEngine.Debug;
using QuameVio.Lannodex;

namespace QuameVio.Lannodex {
    public class WinProgressPopup : AnimatorPopup {
        public event Action CloseEvent;
        public event Action ShareEvent;
        public event Action NextEvent;
        public event Action CollectEvent;

        [SerializeField] private MivilinDatabase m_mivilinDatabase;
        [SerializeField] private Text levelNumber;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button shareButton;
        [SerializeField] private Button collectButton;
        [SerializeField] private Button nextButton;
        [SerializeField] private RectTransform normalButtonParent;
        [SerializeField] private RectTransform collectButtonParent;
        [SerializeField] private RectTransform m_mainBarOneParent;
        [SerializeField] private RectTransform m_mainBarTwoParent;
        [SerializeField] private MissionBar m_missionBarPrefab;
        [SerializeField] private UIImagerFillMeter m_bonusBar;
        [SerializeField] private UIImagerFillMeter m_eventBar;
        [SerializeField] private Text m_bonusProgressText;
        [SerializeField] private Text m_eventProgressText;
        [SerializeField] private IconDatabase m_iconDatabase;
        [SerializeField] private AudioClip m_victorySFX;
        [SerializeField] private AudioClip m_collectSFX;
        [SerializeField] private GameObject m_bonusBarGlow;
        [SerializeField] private GameObject m_eventBarGlow;
        [SerializeField] private GameObject m_missionBarsGridObject;
        [SerializeField] private GameObject m_godRaysEffectObject;
        [SerializeField] private GameObject m_alertBadgeObject;

        /// <summary>
        /// Read by the fill routine after the intro; entry 0 drives the first bar, entry 1 the
        /// second, and any later entries also fly into the second bar.
        /// </summary>
        public ItemProgress[] itemProgress;

        private int m_levelIndex;
        /// <summary>
        /// Only tested for being above zero in OnIntroStart, where it turns the alert badge on or
        /// off.
        /// </summary>
        private int m_dailyGiveActive;
        private MissionBar m_mainBarOne;
        private MissionBar m_mainBarTwo;
        private Vector2 m_originalPosObjImageOne; // the position of the object image that must be returned to on close;
        /// <summary>
        /// Saved together with the position by StartMivilinUnlockAnimation and put back by
        /// ResetMivilinUnlockObjects after the outro.
        /// </summary>
        private Vector2 m_originalScaleObjImageOne;
        private Transform m_originalParentForObjImageOne;
        /// <summary>
        /// Set when a flown item is a Mivilin NPC; gates the restore in ResetMivilinUnlockObjects
        /// and is cleared on each intro.
        /// </summary>
        private bool m_isMivilinItemCollected;
        /// <summary>
        /// Whichever main bar received the Mivilin item, picked by its objective index.
        /// </summary>
        private MissionBar m_mivilinBar;
        private GameObject m_mivilinAnimObject;
        private LannodexGameplayHud m_lannodexGameplayHUD;

        /// <summary>
        /// Names on the popup animator; completeKey is used as a bool in Start and as a trigger in
        /// ShowBottomButtons.
        /// </summary>
        private const string firstProgressBarKey = "MissionOne";
        private const string secondProgressBarKey = "MissionTwo";
        private const string bonusMissionProgressBarKey = "SideMission";
        private const string eventMissionProgressBarKey = "EventMission";
        private const string completeKey = "Complete";

        [SerializeField] private float m_sfxBarFilledDelay = 0.5f;
        /// <summary>
        /// Set only after the second bar is created in Awake; OnIntroStart logs it if that bar is
        /// missing.
        /// </summary>
        private bool instantiatedMainBarTwo;


        public void SetGameplayHudObject(LannodexGameplayHud gameplayHud) {
            m_lannodexGameplayHUD = gameplayHud;
        }

        /// <summary>
        /// Clamps both counts into 0..total before drawing, so bar and text never pass full: before
        /// 3, after 8, total 6 become 3 and 6, giving an initial value of 0.5, fillAmount 1 and the
        /// text "6 / 6".
        /// </summary>
        public void ShowBonusMissionProgressBar(ItemProgress ip) {
            ip.beforeQuantity = Mathf.Clamp(ip.beforeQuantity, 0, ip.totalQuantity);
            ip.afterQuantity = Mathf.Clamp(ip.afterQuantity, 0, ip.totalQuantity);
            animator.SetTrigger(bonusMissionProgressBarKey);
            m_bonusBar.SetInitialValue((float)ip.beforeQuantity / (float)ip.totalQuantity);
            m_bonusBar.fillAmount = (float)ip.afterQuantity / (float)ip.totalQuantity;
            m_bonusProgressText.text = ip.afterQuantity + " / " + ip.totalQuantity;
        }

        /// <summary>
        /// Uses the raw counts: before 2, after 4, total 8 give an initial value of 0.25,
        /// fillAmount 0.5 and the text "4 / 8".
        /// </summary>
        public void ShowEventProgressBar(ItemProgress ip) {
            animator.SetTrigger(eventMissionProgressBarKey);
            m_eventBar.SetInitialValue((float)ip.beforeQuantity / (float)ip.totalQuantity);
            m_eventBar.fillAmount = (float)ip.afterQuantity / (float)ip.totalQuantity;
            m_eventProgressText.text = ip.afterQuantity + " / " + ip.totalQuantity;
        }

        public void ShowBottomButtons() {
            animator.SetTrigger(completeKey);
        }

        /// <summary>
        /// Waits the victory clip's length, then resumes the music saved in OnIntroStart, but only
        /// if the active scene is still "LannodexGameplay". Close, Next and Collect clicks stop
        /// this coroutine along with the others.
        /// </summary>
        private IEnumerator StartPlayingMusicAgain(AudioClip currentBGMusic) {
            yield return new WaitForSeconds(m_victorySFX.length);

            if (SceneManager.GetActiveScene().name == "LannodexGameplay") {
                AudioManager.instance.PlayBackgroundMusic(currentBGMusic);
            }
        }

        /// <summary>
        /// Reads whether the collect button's parent is active; setting true hides the close button
        /// and the normal button group, false shows them.
        /// </summary>
        public bool showCollectButton {
            get {
                return collectButtonParent.gameObject.activeSelf;
            }
            set {
                closeButton.gameObject.SetActive(!value);
                normalButtonParent.gameObject.SetActive(!value);
            }
        }

        /// <summary>
        /// Bars are built here, once per popup instance, and every later method reaches
        /// m_mainBarOne and m_mainBarTwo directly.
        /// </summary>
        private void Awake() {
            InstantiateMissionBars();
        }

        private void Start() {
            animator.SetBool(completeKey, true);
        }

        /// <summary>
        /// Instantiates the MissionBar prefab under each bar parent, resets its local scale and
        /// position so it sits at the parent's origin, and starts it empty. Without a prefab it
        /// logs an error and creates neither bar.
        /// </summary>
        private void InstantiateMissionBars() {
            if(m_missionBarPrefab == null) {
                LogIt.Error("WinProgressPopup", "null m_missionBarPrefab");
                return;
            }
            LogIt.Log("Instantiating m_mainBarOne");
            m_mainBarOne = Instantiate(m_missionBarPrefab, m_mainBarOneParent);
            if (m_mainBarOne == null) {
                LogIt.Error("WinProgressPopup", "Instantiated null m_mainBarOne");
            } else {
                m_mainBarOne.transform.localScale = Vector3.one;
                m_mainBarOne.transform.localPosition = Vector3.zero;
                m_mainBarOne.SetInitialValue(0f);
            }

            LogIt.Log("Instantiating m_mainBarTwo");
            m_mainBarTwo = Instantiate(m_missionBarPrefab, m_mainBarTwoParent);
            if (m_mainBarTwo == null) {
                LogIt.Error("WinProgressPopup", "Instantiated null m_mainBarTwo");
            } else {
                m_mainBarTwo.transform.localScale = Vector3.one;
                m_mainBarTwo.transform.localPosition = Vector3.zero;
                m_mainBarTwo.SetInitialValue(0f);
                instantiatedMainBarTwo = true;
                LogIt.Log(Time.frameCount + " m_mainBarTwo is: " + m_mainBarTwo + ". this.GetHashCode(): " + this.GetHashCode());
            }
        }

        /// <summary>
        /// Listeners are added on each enable and removed on each disable, so each handler is
        /// registered once while the popup is active.
        /// </summary>
        void OnEnable() {
            closeButton.onClick.AddListener(HandleCloseOnClick);
            shareButton.onClick.AddListener(HandleShareOnClick);
            collectButton.onClick.AddListener(HandleCollectOnClick);
            nextButton.onClick.AddListener(HandleNextOnClick);
        }

        /// <summary>
        /// Unity's null check also returns true for buttons already destroyed, so teardown skips
        /// them.
        /// </summary>
        void OnDisable() {
            if(closeButton != null) {
                closeButton.onClick.RemoveListener(HandleCloseOnClick);
            }
            if(shareButton != null) {
                shareButton.onClick.RemoveListener(HandleShareOnClick);
            }
            if(collectButton != null) {
                collectButton.onClick.RemoveListener(HandleCollectOnClick);
            }
            if (nextButton != null) {
                nextButton.onClick.RemoveListener(HandleNextOnClick);
            }
        }

        /// <summary>
        /// Resets both main bars to empty without touching their animators.
        /// </summary>
        public void EmptyProgressBars() {
            m_mainBarOne.SetInitialValue(0.0f);
            m_mainBarTwo.SetInitialValue(0.0f);
        }

        /// <summary>
        /// Stopping coroutines first halts the fill loop, any icons in flight and the pending music
        /// restart before listeners react.
        /// </summary>
        void HandleCollectOnClick() {
            StopAllCoroutines();

            if (CollectEvent != null) CollectEvent();
        }

        void HandleNextOnClick() {
            StopAllCoroutines();

            if (NextEvent != null) NextEvent();
        }

        /// <summary>
        /// Stored zero-based but shown one-based: 0 displays the localized "Level" text followed by
        /// 1.
        /// </summary>
        public int levelIndex {
            get {
                return m_levelIndex;
            }
            set {
                m_levelIndex = value;

                levelNumber.text = Localization.GetText("Level") + " " + (value + 1);
            }
        }

        /// <summary>
        /// True from OnIntroStart until the sequence settles; while true, Share clicks are dropped,
        /// while Close, Next and Collect still go through.
        /// </summary>
        private bool m_isUnlockSequenceAnimating = false;

        void HandleShareOnClick() {
            if (m_isUnlockSequenceAnimating) {
                return;
            }

            if(ShareEvent != null) {
                ShareEvent();
            }
        }

        void HandleCloseOnClick() {
            StopAllCoroutines();

            if(CloseEvent != null) {
                CloseEvent();
            }
        }

        void DestroyExistingMivilinAnim() {
            if(m_mivilinAnimObject != null) {
                Destroy(m_mivilinAnimObject);
                m_mivilinAnimObject = null;
            }
        }

        /// <summary>
        /// Returns every piece to its starting look before the intro animation: glows and god rays
        /// off, both main bars empty and transparent, bonus and event fills at zero, collect button
        /// hidden. It then swaps the current background music for the victory clip and schedules
        /// the music's return.
        /// </summary>
        protected override void OnIntroStart() {
            m_isUnlockSequenceAnimating = true;
            m_bonusBarGlow.SetActive(false);
            m_eventBarGlow.SetActive(false);
            m_godRaysEffectObject.SetActive(false);

            m_mainBarOne.SetInitialValue(0.0f);
            m_mainBarOne.missionBarCanvasGroup.alpha = 0.0f;
            if (m_mainBarTwo == null) {
                LogIt.Error("WinProgressPopup", Time.frameCount + " Why null? instantiatedMainBarTwo: " + instantiatedMainBarTwo + ". this.GetHashCode() is " + this.GetHashCode());
            }
            m_mainBarTwo.SetInitialValue(0.0f);
            m_mainBarTwo.missionBarCanvasGroup.alpha = 0f;
            m_bonusBar.fillAmount = 0f;
            m_eventBar.fillAmount = 0f;
            collectButtonParent.gameObject.SetActive(false);
            collectButton.gameObject.SetActive(false);
            m_isMivilinItemCollected = false;

            if (DailyGiveActive > 0) {
                m_alertBadgeObject.SetActive(true);
            } else {
                m_alertBadgeObject.SetActive(false);
            }

            base.OnIntroStart();
            // The music is read before it is stopped so the coroutine can resume that same clip.
            AudioClip activeBackgroundMusic = AudioManager.instance.GetActiveBackgroundMusic();
            AudioManager.instance.StopBackgroundMusic();
            AudioManager.instance.PlaySoundEffect(m_victorySFX);
            StartCoroutine(StartPlayingMusicAgain(activeBackgroundMusic));
        }

        /// <summary>
        /// Item fly-ins start only once the intro animation has ended.
        /// </summary>
        protected override void OnIntroEnd() {
            base.OnIntroEnd();
            StartCoroutine(FillMissionProgressWithLevelObjectiveHudItemsRoutine());
        }

        /// <summary>
        /// Sets up the bars from the before quantities, waits half a second, then launches one
        /// flying icon per item gained, 0.33 s apart. Example: before 2, after 5, total 10 start
        /// the bar at 0.2 with progress 2, then fly three icons with before values 2, 3 and 4; the
        /// first is flagged first, the third last, and the bar ends at progress 5.
        /// </summary>
        IEnumerator FillMissionProgressWithLevelObjectiveHudItemsRoutine() {
            ItemProgress[] itemsCollected = GetItemProgressForThisLevel();


            LogIt.Log("FillMissionProgress got " + (itemsCollected != null ? itemsCollected.Length.ToString() : "null") + " ItemProgress.");
            // No entries means nothing to animate, so the share lock is released at once.
            if (itemsCollected == null || itemsCollected.Length <= 0) {
                m_isUnlockSequenceAnimating = false;
                yield break;
            }

            if (itemsCollected.Length >= 1) {
                animator.SetTrigger(firstProgressBarKey);
                float progress = (float)itemsCollected[0].beforeQuantity / (float)itemsCollected[0].totalQuantity;
                m_mainBarOne.SetInitialValue(progress);
                m_mainBarOne.progress = itemsCollected[0].beforeQuantity;
                m_mainBarOne.total = itemsCollected[0].totalQuantity;
                string stringId = itemsCollected[0].stringId;
                if (m_mivilinDatabase.NpcExists(stringId)) {
                    stringId = "mivilinBubble"; // Fake out the icon database to get a Mivilin face instead of a candy.
                }
				Sprite itemIcon = m_iconDatabase.GetIcon(stringId);
                m_mainBarOne.icon = itemIcon;
            }

            if (itemsCollected.Length >= 2) {
                animator.SetTrigger(secondProgressBarKey);
                float progress = (float)itemsCollected[1].beforeQuantity / (float)itemsCollected[1].totalQuantity;
                m_mainBarTwo.SetInitialValue(progress);
                m_mainBarTwo.progress = itemsCollected[1].beforeQuantity;
                m_mainBarTwo.total = itemsCollected[1].totalQuantity;
                string stringId = itemsCollected[1].stringId;
                if (m_mivilinDatabase.NpcExists(stringId)) {
                    stringId = "mivilinBubble"; // Fake out the icon database to get a Mivilin face instead of a candy.
                }
                Sprite itemIcon = m_iconDatabase.GetIcon(stringId);
                m_mainBarTwo.icon = itemIcon;
            }

            yield return new WaitForSeconds(0.5f);

            // Each bar's Intro bool is set when the loop reaches its entry; entries past the
            // second reuse bar two's start and end points in FlyToMissionProgressMeter.
            for (int progressIndex = 0; progressIndex < itemsCollected.Length; ++progressIndex) {
                if (progressIndex == 0) {
                    m_mainBarOne.missionBarAnimator.SetBool("Intro", true);
                }
                else if (progressIndex == 1) {
                    m_mainBarTwo.missionBarAnimator.SetBool("Intro", true);
                }

                ItemProgress thisProgress = itemsCollected[progressIndex];
                // An unchanged entry has nothing to fly, so it only releases the share lock and
                // moves on.
                if (thisProgress.beforeQuantity == thisProgress.afterQuantity) {
                    m_isUnlockSequenceAnimating = false;
                    continue;
                }
                // Each single-step ItemProgress covers one unit, so the bar advances once per
                // arriving icon; icons overlap in flight because each takes 1.5 s while the next
                // starts 0.33 s later.
                int numberOfItemsCollectedThisLevel = thisProgress.afterQuantity - thisProgress.beforeQuantity;
                for (int count = 0; count < numberOfItemsCollectedThisLevel; ++count) {
                    ItemProgress singleItemProgress = new ItemProgress();
                    singleItemProgress.stringId = thisProgress.stringId;
                    singleItemProgress.totalQuantity = thisProgress.totalQuantity;
                    singleItemProgress.beforeQuantity = thisProgress.beforeQuantity + count;
                    singleItemProgress.afterQuantity = singleItemProgress.beforeQuantity + 1;
                    StartCoroutine(FlyToMissionProgressMeter(singleItemProgress, progressIndex, (count == 0), (count == (numberOfItemsCollectedThisLevel - 1))));
                    yield return new WaitForSeconds(0.33f);
                }
            }
        }

        /// <summary>
        /// Moves one icon from the HUD objective icon to the matching bar icon over 1.5 s with an
        /// exponential ease, keeping it 5 units in front of the popup on z and resizing it from the
        /// HUD size to the bar size. On arrival it adds one to the bar's progress, passing the
        /// first and last flags, and plays the collect sound.
        /// </summary>
        IEnumerator FlyToMissionProgressMeter(ItemProgress itemProgress, int objectiveIndex, bool first, bool last) {
            bool isMivilinItem = false; // assume false at start

            string stringId = itemProgress.stringId;
            // A Mivilin entry records which bar holds it so the unlock animation can later lift
            // that bar's icon.
            if (m_mivilinDatabase.NpcExists(stringId)) {
                isMivilinItem = true;
                m_isMivilinItemCollected = true; // it is a mivilin so all progress items have been collected
                m_mivilinBar = (objectiveIndex != 0) ? m_mainBarTwo : m_mainBarOne;
                stringId = "mivilinBubble"; // Fake out the icon database to get a Mivilin face instead of a candy.
            }

            // Index 0 pairs the first HUD icon with bar one; any higher index pairs the second HUD
            // icon with bar two.
            RectTransform startTransform = (objectiveIndex >= 1) ? m_lannodexGameplayHUD.itemObjectiveHud.secondIconTransform : m_lannodexGameplayHUD.itemObjectiveHud.firstIconTransform;
            RectTransform endTransform = (objectiveIndex >= 1) ? m_mainBarTwo.iconTransform : m_mainBarOne.iconTransform;
            RectTransform flyingItem = CreateIconAtHud(stringId, startTransform);
            
            // The icon is destroyed 1.6 s after creation, 0.1 s after its 1.5 s flight ends, so no
            // other step removes it.
            Destroy(flyingItem.gameObject, 1.6f);
            
            float elapsedTime = 0.0f;
            Vector2 startPosition = startTransform.position;
            float zPosition = transform.position.z;
            while(elapsedTime < 1.5f) {
                // t runs from 0 to 1 as elapsedTime goes from 0 to 1.5 s; the end position is read
                // again each frame, so a moving bar icon is still reached.
                float t = QuameVio.Interpolate.EaseInOutExpo(0f, 1f, elapsedTime, 1.5f);
                Vector3 newPosition = Vector2.Lerp(startPosition, endTransform.position, t);
                newPosition.z = zPosition - 5.0f;

                flyingItem.position = newPosition;
				elapsedTime += Time.deltaTime;
                // If either anchor disappears mid-flight, the coroutine ends without updating the
                // bar and releases the share lock.
                if(startTransform != null && endTransform != null && startTransform.gameObject != null && endTransform.gameObject != null) {
                    Vector2 newSize = Vector2.Lerp(startTransform.sizeDelta, endTransform.sizeDelta, t);
                    flyingItem.sizeDelta = newSize;
                } else {
                    m_isUnlockSequenceAnimating = false;
                    yield break;
                }
				yield return null;
            }

            // Snaps to the exact end because the loop stops on time, not position, and its last
            // eased step has t below 1.
            Vector3 newEndPosition = endTransform.position;
            newEndPosition.z = zPosition - 5.0f;
            flyingItem.transform.position = newEndPosition;
                
            MissionBar bar = (objectiveIndex != 0) ? m_mainBarTwo : m_mainBarOne;
            bar.UpdateProgress(bar.progress + 1, first, last);

            AudioManager.instance.PlaySoundEffect(m_collectSFX);
			yield return null;

            // A Mivilin item waits 2 s after landing before the unlock animation and keeps the
            // share lock until that finishes; other items release it here.
            if(isMivilinItem == true) {
                yield return new WaitForSeconds(2.0f);
                StartMivilinUnlockAnimation();
            } else {
                m_isUnlockSequenceAnimating = false;
            }
        }

        /// <summary>
        /// Saves the bar icon's parent, anchored position and scale, reparents it to the popup root
        /// keeping its world position so it stays visible when the bar grid is hidden, then slides
        /// it to x 0 over 1 s and scales it to 5.5 over 1.5 s; completing the scale tween reveals
        /// the collect button.
        /// </summary>
        private void StartMivilinUnlockAnimation() {
            m_originalParentForObjImageOne = m_mivilinBar.iconTransform.parent;
            m_originalPosObjImageOne = m_mivilinBar.iconTransform.anchoredPosition;
            m_originalScaleObjImageOne = m_mivilinBar.iconTransform.localScale;

            m_mivilinBar.iconTransform.SetParent(transform);
            m_mivilinBar.iconTransform.DOAnchorPosX(0f, 1f, false);
            m_mivilinBar.iconTransform.DOScale(5.5f, 1.5f).OnComplete(HandleMivilinUnlockAnimationEnd);
            m_missionBarsGridObject.SetActive(false);
        }

        /// <summary>
        /// The collect button starts at scale zero and pops to full size in 0.5 s with an
        /// overshooting ease; the share lock is released only now.
        /// </summary>
        void HandleMivilinUnlockAnimationEnd() {
            m_godRaysEffectObject.SetActive(true);
            collectButton.transform.localScale = Vector3.zero;
            collectButton.gameObject.SetActive(true);
            collectButtonParent.gameObject.SetActive(true);
            collectButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_isUnlockSequenceAnimating = false;
        }

        /// <summary>
        /// Undoes StartMivilinUnlockAnimation: shows the grid again and returns the icon to its
        /// saved parent, position and scale. Does nothing if no Mivilin was collected.
        /// </summary>
        private void ResetMivilinUnlockObjects() {
            if (m_isMivilinItemCollected == true) {
                m_isMivilinItemCollected = false;
                m_missionBarsGridObject.SetActive(true);
                m_mivilinBar.iconTransform.SetParent(m_originalParentForObjImageOne);
                m_mivilinBar.iconTransform.anchoredPosition = m_originalPosObjImageOne;
                m_mivilinBar.iconTransform.localScale = m_originalScaleObjImageOne;
            }
        }

        /// <summary>
        /// Returns both bar animators to idle so the next showing can replay Intro and Complete;
        /// the Unity bool check skips bars that were never created or were destroyed.
        /// </summary>
        protected override void OnOutroStart() {
			base.OnOutroStart();
            if (m_mainBarOne) {
                m_mainBarOne.missionBarAnimator.SetTrigger("Reset");
                m_mainBarOne.missionBarAnimator.SetBool("Intro", false);
                m_mainBarOne.missionBarAnimator.SetBool("Complete", false);
            }
            if (m_mainBarTwo) {
                m_mainBarTwo.missionBarAnimator.SetTrigger("Reset");
                m_mainBarTwo.missionBarAnimator.SetBool("Intro", false);
                m_mainBarTwo.missionBarAnimator.SetBool("Complete", false);
            }
        }

        /// <summary>
        /// The Mivilin icon is restored only once the popup has finished hiding.
        /// </summary>
        protected override void OnOutroEnd() {
            base.OnOutroEnd();
            ResetMivilinUnlockObjects();
        }

        /// <summary>
        /// Builds a bare UI Image under the popup's RectTransform, named after the icon id, at unit
        /// scale and the start icon's size; the caller sets its position.
        /// </summary>
        private RectTransform CreateIconAtHud(string stringId, RectTransform startTransform) {
            GameObject go = new GameObject("Flying-" + stringId);

            RectTransform t = go.AddComponent<RectTransform>();
            t.SetParent(GetComponent<RectTransform>());
            t.localScale = Vector3.one;

            Image image = go.AddComponent<Image>();
            image.sprite = m_iconDatabase.GetIcon(stringId);
            t.sizeDelta = startTransform.sizeDelta;

            return t;
        }

        /// <summary>
        /// Returns the public itemProgress array as the caller set it; null or empty makes the fill
        /// routine skip all animation.
        /// </summary>
        private ItemProgress[] GetItemProgressForThisLevel() {
            return itemProgress;
        }

        public int DailyGiveActive {
            get { return m_dailyGiveActive; }
            set { m_dailyGiveActive = value; }
        }
    }
}
