/*
 * Drives tutorial (FTUE) popups during a level. Definitions are read once from a JSON TextAsset in
 * Resources. On each level load, the not-yet-completed entries for that level, plus those with
 * level number 0, are sorted into slots by open condition: start, turn number, follow-up, boss
 * freeze, super full, super activated and low bubbles. Events from the bubble shooter, its queue,
 * the super meter, the boss and the level info popup either show the FTUE in the matching slot, or
 * close the current one if its close conditions include that event. Showing an FTUE narrows
 * InputLocker to the inputs the FTUE allows, waits for popup transitions to finish, and then opens
 * its popup. Closing resets input, records completion (either immediately or on a win), and opens
 * any follow-up FTUE keyed by the closed FTUE's name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using Newtonsoft.Json;
using System;

namespace QuameVio.Lannodex
{
    public class FtueManager : MonoBehaviour
    {
        /// <summary>
        /// The path is relative to a Resources folder and has no file extension, as Resources.Load
        /// requires.
        /// </summary>
        const string FTUE_DATA_FILE = "FtueData"; // located in Resources

        [SerializeField]
        PopupService m_popupService;

        Ftue[] m_ftues;
        Ftue m_startFtue; // Once you select level you will start the first ftue based on following conditions
        Dictionary<string, Ftue> m_followupFtues; // start conditions is based on the "completion" (Ftue closed/completed) of another ftue
        Ftue m_freezeFtue;
        Ftue m_superFullFtue;
        Ftue m_superActivatedFtue;
        Ftue m_lowBubblesFtue;
        /// <summary>
        /// The queue bubble count that opens the low-bubbles FTUE; it is 0 unless a parsable value
        /// was loaded.
        /// </summary>
        int m_lowBubbleAmount;
        /// <summary>
        /// Keyed by turn number; an openConditionParam of "3" shows that FTUE when the shooter's
        /// turnCount is 3 at turn start.
        /// </summary>
        Dictionary<int, Ftue> m_turnFtues;
        /// <summary>
        /// Holds FTUEs without saveCompleteImmediately that were closed during this level; they are
        /// written to FtueCompletions only on a win.
        /// </summary>
        List<Ftue> m_completedFtues; // list of ftues completed. will check for completion when winning. ftues should NOT close on winning.

        // Show Related Stuff
        AnimatorPopup m_curShownPopup;
        /// <summary>
        /// The FTUE that close events are tested against; it is null when nothing is shown.
        /// </summary>
        Ftue m_curShownFtue;

        /// <summary>
        /// Set to true on each level load and false on win start or for endless playlist levels;
        /// ShowFtue does nothing while it is false.
        /// </summary>
        bool m_canShowFtues;
        MivilinLevelInfoPopup m_levelInfoPopup;

        #region Actual Gameplay Initializer
        [SerializeField]
        MivilinGameInitializer m_gameInitializer;

        int m_currentLevelNumber;
        BubbleShooter.BubbleShooter m_bubbleShooter; // need to bind once this is initialized.
        LannodexActualGame m_lannodexActualGame;
        #endregion

        private void Awake()
        {
            // Loading in Awake makes m_ftues available before OnEnable subscribes to level loads,
            // because Unity calls Awake before OnEnable.
            LoadFtueJson();
        }
        private void OnEnable()
        {
            if (m_gameInitializer != null)
            {
                m_gameInitializer.LevelDataLoaded += HandleLevelLoaded;
                m_gameInitializer.BubbleShooterInstantiated += HandleBubbleShooterInstantiated;
                m_gameInitializer.ActualGameInstantiated += HandleActualGameInstantiated;
            }
        }
        private void OnDisable()
        {
            // Closing on disable also resets InputLocker, so inputs are not left restricted by a
            // popup that will never close.
            if (m_curShownFtue != null)
            {
                CloseCurFtue();
            }

            if (m_gameInitializer != null)
            {
                m_gameInitializer.BubbleShooterInstantiated -= HandleBubbleShooterInstantiated;
                m_gameInitializer.LevelDataLoaded -= HandleLevelLoaded;
                m_gameInitializer.ActualGameInstantiated -= HandleActualGameInstantiated;
            }

            if( m_lannodexActualGame != null )
            {
                m_lannodexActualGame.LevelInfoPopupOpened -= OnLevelInfoOpened;
                m_lannodexActualGame.LevelInfoPopupClosed -= OnLevelInfoClosed;
            }
        }

        private void HandleBubbleShooterInstantiated(BubbleShooter.BubbleShooter newBubbleShooter)
        {
            m_bubbleShooter = newBubbleShooter;
            BindTo(m_bubbleShooter);
        }

        private void OnDestroy()
        {
            // The shooter is unbound only here, not in OnDisable.
            UnbindFrom(m_bubbleShooter);
        }

        private void HandleActualGameInstantiated( ActualGame game )
        {
            // The cast yields null for any other ActualGame type, and such games get no level info
            // popup hooks.
            m_lannodexActualGame = game as LannodexActualGame;

            if( m_lannodexActualGame == null )
            {
                return; // we don't care about whatever game this is until it's ours.
            }

            m_lannodexActualGame.LevelInfoPopupOpened += OnLevelInfoOpened;
            m_lannodexActualGame.LevelInfoPopupClosed += OnLevelInfoClosed;

            if (m_lannodexActualGame.isEndlessPlaylistLevel)
            {
                // This stays false only until the next level load, which sets it to true again.
                m_canShowFtues = false;
            }
        }

        private void BindTo(BubbleShooter.BubbleShooter bs)
        {
            if (bs == null)
            {
                LogIt.Error("FtueManager", "Cannot bind to a null m_bubbleShooter");
                return;
            }

            bs.TurnStartEvent += OnTurnStart;
            bs.TurnEndEvent += OnTurnEnd;
            bs.FirstActionEvent += OnFirstActionEvent;
            bs.ActionEvent += OnAnyActionEvent;
            bs.WinEventStart += OnWinStart;
            bs.GameOverEvent += OnGameOver;

            // Super meter events exist only on LannodexBubbleShooter, and boss events only on
            // BossBubbleShooter, so each is hooked only when the cast succeeds.
            LannodexBubbleShooter lannodexBS = bs as LannodexBubbleShooter;
            if (lannodexBS != null)
            {
                lannodexBS.super.SuperCompletelyFilled += OnSuperCompletelyFilled;
                lannodexBS.super.SuperActivatedEvent += OnSuperActivated;
            }

            BossBubbleShooter bossBS = bs as BossBubbleShooter;
            if (bossBS != null)
            {
                bossBS.BossLifeChanged += OnBossFreeze;
                bossBS.BossCounterActivated += OnBossCounter;
            }

            // This resolves to the BubbleQueue overload of BindTo, so the bubble count handler
            // attaches whenever the shooter's queue is set.
            bs.BubbleQueueSetEvent += BindTo;
        }
        private void UnbindFrom(BubbleShooter.BubbleShooter bs)
        {
            if (bs == null)
            {
                return; // we don't really care
            }

            bs.TurnStartEvent -= OnTurnStart;
            bs.TurnEndEvent -= OnTurnEnd;
            bs.FirstActionEvent -= OnFirstActionEvent;
            bs.ActionEvent -= OnAnyActionEvent;
            bs.bubbleQueue.BubbleCountChangeEvent -= OnBubbleCountChanged;
            bs.WinEventStart -= OnWinStart;
            bs.GameOverEvent -= OnGameOver;

            LannodexBubbleShooter lannodexBS = bs as LannodexBubbleShooter;
            if (lannodexBS != null)
            {
                lannodexBS.super.SuperCompletelyFilled -= OnSuperCompletelyFilled;
                lannodexBS.super.SuperActivatedEvent -= OnSuperActivated;
            }

            BossBubbleShooter bossBS = bs as BossBubbleShooter;
            if (bossBS != null)
            {
                bossBS.BossLifeChanged -= OnBossFreeze;
                bossBS.BossCounterActivated -= OnBossCounter;
            }

            UnbindFrom(bs.bubbleQueue);
        }

        private void BindTo(BubbleShooter.BubbleQueue queue)
        {
            if (queue == null)
            {
                return;
            }

            queue.BubbleCountChangeEvent += OnBubbleCountChanged;
        }
        private void UnbindFrom(BubbleShooter.BubbleQueue queue)
        {
            if (queue == null)
            {
                return;
            }

            queue.BubbleCountChangeEvent -= OnBubbleCountChanged;
        }

        void BindTo(MivilinLevelInfoPopup p)
        {
            // The popup is kept so that AddBoosterMethod can change its booster counts; any
            // booster toggle or purchase request then counts as an ACTION close.
            m_levelInfoPopup = p;
            p.boosters.AimlineToggleRequested += OnAnyActionEvent;
            p.boosters.QueueExtendToggleRequested += OnAnyActionEvent;
            p.boosters.SuperFillToggleRequested += OnAnyActionEvent;
            p.boosters.MoreBubblesRequested += OnAnyActionEvent;
        }
        void UnbindFrom(MivilinLevelInfoPopup p)
        {
            m_levelInfoPopup = null;
            p.boosters.AimlineToggleRequested -= OnAnyActionEvent;
            p.boosters.QueueExtendToggleRequested -= OnAnyActionEvent;
            p.boosters.SuperFillToggleRequested -= OnAnyActionEvent;
            p.boosters.MoreBubblesRequested -= OnAnyActionEvent;
        }

        #region Loading from JSON
        private void LoadFtueJson()
        {
            try
            {
                TextAsset ftueData = Resources.Load(FTUE_DATA_FILE) as TextAsset;
                if (ftueData != null) // convert to our object:
                {
                    // A parse exception is logged and leaves an empty array, so no FTUEs load.
                    m_ftues = JsonConvert.DeserializeObject<Ftue[]>(ftueData.text);
                }
            }
            catch (Exception e)
            {
                LogIt.Error("FtueManager", e.Message);
                m_ftues = new Ftue[0];
            }
        }
        #endregion

        #region Ender Methods
        // Called to close the current ftue.
        private void CloseEvent(Ftue.CloseCondition closeCondition)
        {
            // Only a matching condition closes the FTUE; an FTUE whose closeConditions hold only
            // TAP ignores TURN_END, for example.
            if (m_curShownFtue != null &&
                m_curShownFtue.closeConditions.Contains(closeCondition))
            {
                CloseCurFtue();
            }
        }

        void OnFirstActionEvent()
        {
            CloseEvent(Ftue.CloseCondition.FIRST_ACTION);
        }

        void OnAnyActionEvent()
        {
            CloseEvent(Ftue.CloseCondition.ACTION);
        }

        void OnTurnEnd()
        {
            CloseEvent(Ftue.CloseCondition.TURN_END);
        }

        void OnTapEvent()
        {
            CloseEvent(Ftue.CloseCondition.TAP);
        }
        #endregion

        void OnLevelInfoClosed(MivilinLevelInfoPopup levelInfoPopup)
        {
            UnbindFrom(levelInfoPopup);
        }

        void OnLevelInfoOpened( MivilinLevelInfoPopup levelInfoPopup )
        {
            BindTo( levelInfoPopup );
            // m_startFtue is not cleared here, so it is shown again each time the level info popup
            // opens while the slot holds it.
            if (m_startFtue != null)
            {
                ShowFtue(m_startFtue);
            }
        }

        #region Starter Methods
        void OnSuperCompletelyFilled()
        {
            if (m_superFullFtue != null)
            {
                ShowFtue(m_superFullFtue);

                // make null so it only starts the flow once
                m_superFullFtue = null;
            }
        }

        void OnSuperActivated()
        {
            if (m_superActivatedFtue != null)
            {
                ShowFtue(m_superActivatedFtue);

                // make null so it only starts the flow once
                m_superActivatedFtue = null;
            }
        }

        void OnTurnStart()
        {
            Ftue turnFtue;
            // This depends on HandleLevelLoaded having created m_turnFtues, and looks up the
            // shooter's current turnCount.
            if (m_turnFtues.TryGetValue(m_bubbleShooter.turnCount, out turnFtue))
            {
                ShowFtue(turnFtue);
            }
        }

        void OnBossFreeze(float ignore)
        {
            // A life change waits for the freeze animation, while a counter event shows the FTUE
            // at once; the shown flag, checked again after the wait, stops either path from
            // repeating it.
            if (m_freezeFtue != null && !m_freezeFtue.shown)
            {
                StartCoroutine(WaitForFreezeAnim());
            }
        }

        void OnBossCounter()
        {
            if (m_freezeFtue != null && !m_freezeFtue.shown)
            {
                ShowFtue(m_freezeFtue);
            }
        }

        // when this happens, normal ftues will never happen
        void OnWinStart()
        {
            m_canShowFtues = false;
        }

        // because if we lost, we want to revive later
        void OnGameOver(bool win)
        {
            if (win)
            {
                // After a loss the closed FTUEs stay in m_completedFtues unsaved, so they count as
                // not completed when the level is played again.
                SaveFtuesCompleted();
            }
        }

        void OnBubbleCountChanged(int count)
        {
            // This is an exact match: with m_lowBubbleAmount at 5 it fires when the count becomes
            // 5, but not if the count skips from 6 to 4.
            if (m_lowBubblesFtue != null && !m_lowBubblesFtue.shown
                && count == m_lowBubbleAmount)
            {
                ShowFtue(m_lowBubblesFtue);
            }
        }

        IEnumerator WaitForFreezeAnim()
        {
            yield return new WaitForSeconds(2.7f);

            if (m_freezeFtue != null && !m_freezeFtue.shown)
            {
                ShowFtue(m_freezeFtue);
            }
        }

        bool wasDown;
        void LateUpdate()
        {
            // A tap is counted when GetMouseUp is true this frame, GetMouseDown was true on the
            // previous LateUpdate, and no popup transition is running.
            bool isUp = MouseInput.GetMouseUp();
            if (isUp && wasDown && !m_popupService.isTransitioning)
            {
                OnTapEvent();
            }

            wasDown = MouseInput.GetMouseDown();

        }

        void ShowFtue(Ftue ftue)
        {
            // Dropped FTUEs are not marked as shown, so a later trigger can still show them once
            // the gate opens.
            if (isLevelEditor || !m_canShowFtues)
            {
                return;
            }
            // Marking the FTUE as shown before the delayed open stops repeated triggers in the
            // meantime from queuing it again.
            ftue.shown = true;

            Sony.Analytics.DDNA_Tutorial_Event(ftue.name);

            // The allowed inputs are ORed into one mask; an FTUE that lists none leaves only NONE
            // allowed.
            InputLocker.Inputs allowedInputs = InputLocker.Inputs.NONE;
            foreach (InputLocker.Inputs ftueServedInput in ftue.allowedInputs)
            {
                allowedInputs |= ftueServedInput;
            }
            InputLocker.allowedInputs = allowedInputs;

            // wait for cur popup to finish its animation
            StartCoroutine(WaitThenOpen(ftue));

        }

        void ShowFtueContinued(Ftue ftue)
        {
            // The popup instance is found by the FTUE's prefab name.
            AnimatorPopup popup = m_popupService.GetPopup<AnimatorPopup>(ftue.prefabName);

            m_curShownFtue = ftue;
            m_curShownPopup = popup;

            // timeout
            if (ftue.closeConditions.Contains(Ftue.CloseCondition.TIMEOUT))
            {
                // The coroutine handle is kept so that CloseCurFtue can stop the timeout if the
                // FTUE closes first.
                runningTimeoutRoutine = StartCoroutine(TimeoutRoutine());
            }

            // popup text
            FtueInitializer initializer = popup.GetComponent<FtueInitializer>();
            if (initializer != null)
            {
                initializer.Initialize(ftue);
            }

            // START FTUEs bypass the popup service and are switched on directly; CloseStartFtue
            // mirrors this when they close.
            if (ftue.openCondition == Ftue.OpenCondition.START)
            {
                // animate open begins from animated state, so alpha 0
                OpenStartFtue(popup);
            }
            else
            {
                // open works as expected:
                m_popupService.OpenPopup(popup);
            }

            if (!string.IsNullOrEmpty(ftue.addBooster))
            {
                // The booster grant runs after the popup opens, and only when the FTUE names a
                // booster.
                AddBoosterMethod(ftue.addBooster);
            }
        }

        private IEnumerator WaitThenOpen(Ftue ftue)
        {
            // Waits until no transition is running, then waits one more frame before opening.
            yield return new WaitWhile(() => m_popupService.isTransitioning);

            yield return null;

            ShowFtueContinued(ftue);
        }

        private void OpenStartFtue(AnimatorPopup popup)
        {
            // prepare animation parameters
            popup.gameObjectActive = true;
            popup.isOn = true;
        }
        #endregion

        #region Closing Methods
        private void CloseCurFtue()
        {
            // Restrictions are lifted first, so inputs are free again before any follow-up FTUE
            // sets its own.
            InputLocker.Reset();

            Ftue ftue = m_curShownFtue;

            // completion save
            if (ftue.saveCompleteImmediately)
            {
                FtueCompletions.SetComplete(ftue, true);
            }
            else
            {
                m_completedFtues.Add(ftue);
            }

            // reset
            m_curShownFtue = null;
            if (runningTimeoutRoutine != null)
            {
                StopCoroutine(runningTimeoutRoutine);
                runningTimeoutRoutine = null;
            }

            if (m_curShownPopup != null)
            {
                // close popup now
                if (ftue.openCondition == Ftue.OpenCondition.START)
                {
                    CloseStartFtue(m_curShownPopup);
                }
                else
                {
                    m_popupService.ClosePopup(m_curShownPopup);
                }
                m_curShownPopup = null;
            }


            // follow-up ftue
            Ftue followupFtue;
            // Follow-ups are keyed by the name of the FTUE they wait for; the dictionary is null
            // until the first level load.
            if (m_followupFtues != null && m_followupFtues.TryGetValue(ftue.name, out followupFtue))
            {
                ShowFtue(followupFtue);
            }
        }

        void CloseStartFtue(AnimatorPopup popup)
        {
            // The popup is deactivated only after its outro finishes, and the handler then
            // unsubscribes itself.
            popup.OutroEndEvent += DisableStartFtue;
            popup.isOn = false;
        }
        void DisableStartFtue(IPopup popup)
        {
            popup.OutroEndEvent -= DisableStartFtue;
            popup.gameObjectActive = false;
        }

        Coroutine runningTimeoutRoutine;
        IEnumerator TimeoutRoutine()
        {
            yield return new WaitForSeconds(TIMEOUT_DURATION);

            // Clearing the handle first stops CloseCurFtue from trying to stop this coroutine,
            // which has already finished.
            runningTimeoutRoutine = null;
            CloseEvent(Ftue.CloseCondition.TIMEOUT);
        }
        #endregion

        /// <summary>
        /// The time in seconds before an FTUE with a TIMEOUT close condition closes itself.
        /// </summary>
        const float TIMEOUT_DURATION = 5.0f;

        #region Booster-Related Methods:
        void AddBoosterMethod(string boosterType)
        {
            int invCount;
            // Counts are topped up to 3: a count of 1 gets 2 added, a count of 3 gets 0 added, and
            // a count above 3 is left alone.
            int maxBoosters = 3;
            if( boosterType == BoosterType.SuperFill.ToString() )
            {
                Inventory<BoosterType> boosterInv = m_lannodexActualGame.hud.BoosterHud.saveService.playerData.boosterInventory;
                invCount = boosterInv.GetQuantity(  BoosterType.SuperFill );
                if( invCount <= maxBoosters )
                {
                    boosterInv.Add( BoosterType.SuperFill, maxBoosters - invCount );
                }
            }

            // "rainbow" updates the saved inventory directly; the named cases below need an open
            // level info popup.
            if (boosterType == "rainbow")
            {
                Inventory<BoosterType> boosterInv = m_lannodexActualGame.hud.BoosterHud.saveService.playerData.boosterInventory;
                invCount = boosterInv.GetQuantity(BoosterType.RainbowBubble);
                if (invCount <= maxBoosters)
                {
                    boosterInv.Add(BoosterType.RainbowBubble, maxBoosters - invCount);
                }
            }
            else if (m_levelInfoPopup != null) // don't bother with the below if you don't have a levelInfoPopup to use to directly modify things.
            {
                // Besides adding to the inventory, each case sets the popup's displayed count to 3
                // and forces the booster active so that it cannot be deselected.
                LevelInfoBoosterHud boosters = m_levelInfoPopup.boosters;
                switch (boosterType)
                {
                    case "aimline":
                        if (boosters.aimlineInvCount <= maxBoosters)
                        {
                            invCount = boosters.aimlineInvCount;
                            boosters.aimlineInvCount = maxBoosters;
                            boosters.playerData.boosterInventory.Add(BoosterType.Aimline, maxBoosters - invCount);
                            boosters.EnforceActiveAimline();
                        }
                        break;

                    case "bubbles":
                        if (boosters.moreBubblesInvCount <= maxBoosters)
                        {
                            invCount = boosters.moreBubblesInvCount;
                            boosters.moreBubblesInvCount = maxBoosters;
                            boosters.playerData.boosterInventory.Add(BoosterType.MoreBubbles, maxBoosters - invCount);
                            boosters.EnforceActiveMoreBubbles();
                        }
                        break;

                    case "queue":
                        if (boosters.queueExtendInvCount <= maxBoosters)
                        {
                            invCount = boosters.queueExtendInvCount;
                            boosters.queueExtendInvCount = maxBoosters;
                            boosters.playerData.boosterInventory.Add(BoosterType.QueueExtend, maxBoosters - invCount);
                            boosters.EnforceActiveQueueExtend();
                        }
                        break;

                    case "superfill":
                        if (boosters.superFillInvCount <= maxBoosters)
                        {
                            invCount = boosters.superFillInvCount;
                            boosters.superFillInvCount = maxBoosters;
                            boosters.playerData.boosterInventory.Add(BoosterType.SuperFill, maxBoosters - invCount);
                            boosters.EnforceActiveSuperFill();
                        }
                        break;
                    default:
                        LogIt.Error("FtueManager", "Unrecocnized boosterType: " + boosterType);
                        break;
                }
            }
        }
        #endregion

        #region Related to Level Loading
        private void HandleLevelLoaded(LannodexLevelData obj)
        {
            // levelIndex is zero-based, so the default of 0 gives level 1.
            m_currentLevelNumber = BaseGameInitializer.GetLevelConfiguration<int>("levelIndex", 0) + 1;
            Debug.Log("FtueManager sees we are on level " + m_currentLevelNumber);
            // Clearing the slots first keeps the previous level's FTUEs from carrying over.
            ResetFtueLevelData();

            LoadFtueLevelData();

            m_canShowFtues = true;
        }

        private void ResetFtueLevelData()
        {
            m_startFtue = null;
            m_freezeFtue = null;
            m_superFullFtue = null;
            m_superActivatedFtue = null;
            m_lowBubblesFtue = null;
            m_lowBubbleAmount = 0;
            m_turnFtues = new Dictionary<int, Ftue>();
            m_followupFtues = new Dictionary<string, Ftue>();
            m_completedFtues = new List<Ftue>();
        }

        private void LoadFtueLevelData()
        {
            // Entries with level number 0 apply to every level; for each single slot, the first
            // uncompleted entry in JSON order wins.
            IEnumerable<Ftue> filteredFtues = m_ftues.Where(ftue => ftue.levelNumber == m_currentLevelNumber || ftue.levelNumber == 0);
            foreach (Ftue filteredFtue in filteredFtues)
            {
                if (FtueCompletions.GetComplete(filteredFtue))
                {
                    continue; // we don't really care since already complete.
                }

                if (filteredFtue.openCondition == Ftue.OpenCondition.START && m_startFtue == null)
                {
                    m_startFtue = filteredFtue;
                }

                switch (filteredFtue.openCondition)
                {
                    case Ftue.OpenCondition.START:
                        if (m_startFtue == null)
                        {
                            m_startFtue = filteredFtue;
                        }
                        break;

                    case Ftue.OpenCondition.TURN:
                        TryLoadTurnFtue(filteredFtue);
                        break;

                    case Ftue.OpenCondition.FOLLOWUP:
                        TryLoadFollowupFtue(filteredFtue);
                        break;

                    case Ftue.OpenCondition.FREEZE:
                        if (m_freezeFtue == null)
                        {
                            m_freezeFtue = filteredFtue;
                        }
                        break;

                    case Ftue.OpenCondition.SUPER_FULL:
                        if (m_superFullFtue == null)
                        {
                            m_superFullFtue = filteredFtue;
                        }
                        break;

                    case Ftue.OpenCondition.LOW_BUBBLES:
                        LoadLowBubblesFtue(filteredFtue);
                        break;

                    case Ftue.OpenCondition.SUPER_ACTIVATED:
                        if (m_superActivatedFtue == null)
                        {
                            m_superActivatedFtue = filteredFtue;
                        }
                        break;
                }
            }
        }

        private void TryLoadTurnFtue(Ftue ftue)
        {
            int turnOpenNumber;
            // The turn must parse as a number above 0, and the first FTUE for a given turn is
            // kept.
            if (
                int.TryParse(ftue.openConditionParam, out turnOpenNumber)
                && turnOpenNumber > 0 // pretty much all the valid options
                && !m_turnFtues.ContainsKey(turnOpenNumber) // make sure not duplicate
                )
            {
                m_turnFtues[turnOpenNumber] = ftue;
            }
        }

        private void TryLoadFollowupFtue(Ftue ftue)
        {
            string idToListenTo = ftue.openConditionParam;
            // The key is the name of the FTUE whose close opens this one; an empty parameter or a
            // duplicate key is skipped.
            if (!string.IsNullOrEmpty(idToListenTo) && !m_followupFtues.ContainsKey(idToListenTo))
            {
                m_followupFtues[idToListenTo] = ftue;
            }
        }

        private void LoadLowBubblesFtue(Ftue ftue)
        {
            // actually only important if its the first instance
            if (m_lowBubblesFtue == null)
            {
                int lowBubblesOpenNumber;
                // An unparsable parameter still fills the slot but leaves m_lowBubbleAmount at 0.
                if (int.TryParse(ftue.openConditionParam, out lowBubblesOpenNumber))
                {
                    m_lowBubbleAmount = lowBubblesOpenNumber;
                }

                m_lowBubblesFtue = ftue;
            }
        }

        void SaveFtuesCompleted()
        {
            foreach (Ftue ftue in m_completedFtues)
            {
                FtueCompletions.SetComplete(ftue, true);
            }
        }

        #endregion

        bool isLevelEditor
        {
            get
            {
                // A TestGame is treated as the level editor, where FTUEs never show.
                return m_gameInitializer.game is TestGame;
            }
        }
    }

}
