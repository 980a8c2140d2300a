/*
 * Extends the PlaymakerBubbleShooter game loop with this game's rules: a super meter, collection
 * goals, bonus-mission tracking, booster flags and its own win check. Load reads the
 * LannodexLevelData, passes the super settings to SuperManager and builds the collection goals
 * before the base load runs. Each popped or dropped bubble goes through OnBubblePopped or
 * OnBubbleDropped. These update collection progress, the super meter and bonus-mission progress in
 * that order, and IsGameWon reads the resulting goal counts. The Activate methods set the booster
 * and super flags, EndTurnSequence clears the rainbow and super flags, and StartTurnSequence
 * resets the per-turn popped count.
 */
using QuameVio.BubbleShooter;
using System.Collections.Generic;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class LannodexBubbleShooter : PlaymakerBubbleShooter, ICollectionBubbleShooter, ISuperBubbleShooter
    {
        #region SuperMeter
        /// <summary>
        /// Scene-assigned meter holding the fill state, super type and color. Load and the pop
        /// handlers call into it, so it must be set before Load runs.
        /// </summary>
        [SerializeField]
        private SuperManager m_superManager;

        public SuperManager super
        {
            get
            {
                return m_superManager;
            }
        }
        #endregion

        /// <summary>
        /// Level number handed to Load, stored before base.Load runs.
        /// </summary>
        public int levelIndex;

        #region Collection Level Stuff
        /// <summary>
        /// Looked up by bonusMissionId for each counted bubble and on super activation, to learn
        /// the active mission's type.
        /// </summary>
        [SerializeField]
        private BonusMissionDatabase m_bonusMissionDatabase;
        /// <summary>
        /// Returns an empty array when no goals were built. Otherwise it returns a new array of
        /// ItemGoal values made from each stored goal, so replacing entries in the returned array
        /// does not touch m_itemGoals.
        /// </summary>
        public ItemGoal[] collectionGoals
        {
            get
            {
                if (m_itemGoals == null)
                {
                    return new ItemGoal[0];
                }

                ItemGoal[] copyArray = new ItemGoal[m_itemGoals.Length];
                for (int i = 0; i < m_itemGoals.Length; i++)
                {
                    copyArray[i] = new ItemGoal(m_itemGoals[i]);
                }
                return copyArray;
            }
        }
        /// <summary>
        /// Raised from CheckForCollectionProgress with a goal's before and after counts each time a
        /// goal bubble is cleared. The goal count only advances while a handler is subscribed.
        /// </summary>
        public event Action<ItemProgress> CollectionCountUpdated;
        /// <summary>
        /// Set by LoadCollectionStuff. It is true for the RescueMivilin and BossWithNpc game modes,
        /// and it switches IsGameWon to checking goal completion.
        /// </summary>
        public bool isCollectionLevel
        {
            get;
            private set;
        }

        /// <summary>
        /// Counts popped or dropped bubbles other than the launcher's last shot. StartTurnSequence
        /// resets it to zero.
        /// </summary>
        public int nonThrownBubblesPoppedThisTurn
        {
            get;
            private set;
        }

        public Type collectionType
        {
            get;
            private set;
        }


        /// <summary>
        /// Binds the launcher's optional BubbleQueueLowWarning to this shooter and empties the
        /// booster usage counts, so each initialization starts from zero.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            var queueLowWarning = bubbleLauncher.GetComponent<BubbleQueueLowWarning>();
            if (queueLowWarning != null)
            {
                queueLowWarning.BindTo(this);
            }

            if (m_usedBoosters == null)
            {
                m_usedBoosters = new Dictionary<BoosterType, int>();
            }
            else
            {
                m_usedBoosters.Clear();
            }
        }

        /// <summary>
        /// Subscribes to the board's super event before the base binding runs. UnBind removes the
        /// subscription in the mirrored order.
        /// </summary>
        protected override void Bind()
        {
            BindToMivilinBoard();
            base.Bind();
        }

        private void BindToMivilinBoard()
        {
            // The super animation hook exists only on MivilinBoard, so any other board type is
            // logged and left unbound.
            MivilinBoard sBoard = board as MivilinBoard;
            if (sBoard == null)
            {
                Debug.LogError("LannodexBubbleShooter should have a MivilinBoard assigned.");
                return;
            }
            sBoard.SuperActivated += super.PlaySuperAnim;
        }

        protected override void UnBind()
        {
            UnbindFromMivilinBoard();
            base.UnBind();
        }

        private void UnbindFromMivilinBoard()
        {
            MivilinBoard sBoard = board as MivilinBoard;
            if (sBoard != null)
            {
                // Uses the same handler reference, so the subscription added in BindToMivilinBoard
                // is the one removed.
                sBoard.SuperActivated -= super.PlaySuperAnim;
            }
        }

        /// <summary>
        /// Order matters. levelIndex and levelData are stored first, then the super meter and
        /// collection goals are prepared from the LannodexLevelData, and only then does base.Load
        /// run, so goals and super settings already exist during the base load.
        /// </summary>
        public override void Load(ILevelData levelData, int levelIndex, bool testing)
        {
            this.levelIndex = levelIndex;

            LannodexLevelData lannodexLevelData = levelData as LannodexLevelData;
            this.levelData = lannodexLevelData;

            MivilinBoard sBoard = board as MivilinBoard;
            super.LoadSuperStuff(lannodexLevelData, sBoard);

            LoadCollectionStuff(lannodexLevelData);

            base.Load(levelData, levelIndex, testing);
        }

        public LannodexLevelData levelData { get; protected set; }

        /// <summary>
        /// On collection levels, an NPC bubble with an id makes a single goal of collecting that
        /// NPC once. Otherwise the goals are counted from the level's item bubbles.
        /// </summary>
        protected void LoadCollectionStuff(LannodexLevelData levelData)
        {
            isCollectionLevel = IsCollectionLevel(levelData);
            if (isCollectionLevel)
            {
                npcIdToCollect = GetNpcIdToCollect(levelData);
                if (String.IsNullOrEmpty(npcIdToCollect))
                {
                    m_itemGoals = GetItemGoals(levelData);
                }
                else
                {
                    ItemGoal npcGoal = new ItemGoal();

                    npcGoal.itemName = npcIdToCollect;
                    Debug.Log(Time.frameCount + " LannodexBubbleShooter got npcGoal.itemName: " + npcGoal.itemName);
                    npcGoal.totalQuantity = 1;
                    npcGoal.currentQuantity = 0;
                    m_itemGoals = new ItemGoal[] { npcGoal };
                }
            }
        }

        /// <summary>
        /// Groups bubbles of bubbleType 2 by the id ItemBubble.GetItemId reads from their
        /// bubbleData, making one goal per id whose totalQuantity is the number of occurrences.
        /// Example: ids A, B, A give goal A with total 2 and goal B with total 1, both starting at
        /// 0. The array order follows the dictionary's enumeration.
        /// </summary>
        private ItemGoal[] GetItemGoals(LannodexLevelData levelData)
        {
            Dictionary<string, ItemGoal> dict = new Dictionary<string, ItemGoal>();
            for (int i = 0; i < levelData.bubbles.Count; i++)
            {
                if (levelData.bubbles[i].bubbleType == 2)
                {
                    String itemName = ItemBubble.GetItemId(levelData.bubbles[i].bubbleData);

                    ItemGoal goal = new ItemGoal();
                    // TryGetValue overwrites goal with the stored entry when the id was seen
                    // before. The changed value is written back under the same key below.
                    if (dict.TryGetValue(itemName, out goal))
                    {
                        goal.totalQuantity++;
                    }
                    else
                    {
                        goal.itemName = itemName;
                        goal.currentQuantity = 0;
                        goal.totalQuantity = 1;
                    }
                    dict[itemName] = goal;
                }
            }

            ItemGoal[] goalArray = new ItemGoal[dict.Count];
            int count = 0;
            foreach (var goal in dict.Values)
            {
                goalArray[count++] = goal;
            }

            return goalArray;
        }

        /// <summary>
        /// Returns the id of the first NpcMivilin bubble whose data gives a non-empty id. It
        /// returns null if none does, which LoadCollectionStuff treats as an item level.
        /// </summary>
        private string GetNpcIdToCollect(LannodexLevelData levelData)
        {
            for (int i = 0; i < levelData.bubbles.Count; i++)
            {
                if (levelData.bubbles[i].bubbleType == (int)ObjectTypes.NpcMivilin)
                {
                    var npcData = levelData.bubbles[i].bubbleData;
                    String npcId = NpcBubble.GetNpcId(npcData);
                    if (!String.IsNullOrEmpty(npcId))
                    {
                        return npcId;
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Forces the meter full through SuperManager.Fill, which plays the filled sound and raises
        /// its event only if the meter was not already full.
        /// </summary>
        internal void FillSuperMeter()
        {
            super.Fill();
        }

        /// <summary>
        /// Updates the level stats before the base handling runs.
        /// </summary>
        protected override void OnBubbleThrown(IBubble thrownBubble)
        {
            UserLevelStats.bubblesRemaining--;
            UserLevelStats.bubblesUsed++;
            base.OnBubbleThrown(thrownBubble);
        }

        /// <summary>
        /// Collection goals, the super meter and the bonus mission are updated before the base
        /// handler runs. The launcher's last shot is left out of nonThrownBubblesPoppedThisTurn, so
        /// when a shot pops its own match, only the other bubbles are added.
        /// </summary>
        protected override void OnBubblePopped(IBubble bubble)
        {
            CheckForCollectionProgress(bubble);
            super.IncrementSuperIfNeeded(bubble, bubbleLauncher);
            CheckForBonusMissionProgress(bubble);

            if (bubble != bubbleLauncher.lastBubbleShot)
            {
                nonThrownBubblesPoppedThisTurn++;
            }

            base.OnBubblePopped(bubble);
        }

        /// <summary>
        /// Same steps as OnBubblePopped, so dropped bubbles count toward goals, the meter and
        /// missions exactly like popped ones.
        /// </summary>
        protected override void OnBubbleDropped(IBubble bubble)
        {
            CheckForCollectionProgress(bubble);
            super.IncrementSuperIfNeeded(bubble, bubbleLauncher);
            CheckForBonusMissionProgress(bubble);

            if (bubble != bubbleLauncher.lastBubbleShot)
            {
                nonThrownBubblesPoppedThisTurn++;
            }

            base.OnBubbleDropped(bubble);
        }

        /// <summary>
        /// Bubbles without a collection id return early. For a matching goal, currentQuantity rises
        /// by one and CollectionCountUpdated receives the before, after and total values, for
        /// example 2, 3 and 5. Only the first goal with that name is updated. With no subscriber
        /// the error is logged and the count does not advance. An id that matches no goal is
        /// logged.
        /// </summary>
        private void CheckForCollectionProgress(IBubble bubble)
        {
            String stringId = GetCollectionId(bubble);
            if (String.IsNullOrEmpty(stringId))
            {
                return;
            }

            if (m_itemGoals == null)
            {
                LogIt.Error("LannodexBubbleShooter", "Cannot check progress with null m_itemGoals");
                return;
            }

            for (int i = 0; i < m_itemGoals.Length; i++)
            {
                if (m_itemGoals[i].itemName == stringId)
                {
                    if (CollectionCountUpdated == null)
                    {
                        LogIt.Error("LannodexBubbleShooter", "CollectionCountUpdated but nothing was listening");
                    } else {
                        ItemProgress progress = new ItemProgress();
                        progress.stringId = stringId;
                        progress.beforeQuantity = m_itemGoals[i].currentQuantity;
                        m_itemGoals[i].currentQuantity++;
                        progress.afterQuantity = m_itemGoals[i].currentQuantity;
                        progress.totalQuantity = m_itemGoals[i].totalQuantity;
                        if (CollectionCountUpdated != null)
                        {
                            CollectionCountUpdated.Invoke(progress);
                        }
                    }

                    return;
                }
            }

            LogIt.Error("LannodexBubbleShooter", "Collected " + stringId + " but it is not a goal");
        }

        /// <summary>
        /// Item bubbles give their item. Only an NpcBubble whose isCenter is set gives its npcId,
        /// and other NpcBubbles return null.
        /// </summary>
        private string GetCollectionId(IBubble bubble)
        {
            ItemBubble itemBubble = bubble as ItemBubble;
            if (itemBubble != null && !String.IsNullOrEmpty(itemBubble.item))
            {
                return itemBubble.item;
            }

            NpcBubble npcBubble = bubble as NpcBubble;
            if (npcBubble != null && npcBubble.isCenter && !String.IsNullOrEmpty(npcBubble.npcId))
            {
                return npcBubble.npcId;
            }

            return null;
        }

        #region Bonus Mission and Analytics Stuff

        /// <summary>
        /// Starts tracking a mission and sets this level's progress count to zero. Bubbles cleared
        /// before this call are not counted.
        /// </summary>
        public void TrackBonusMission(ActiveBonusMission currentBonusMission)
        {
            m_bonusMissionProgressMadeThisLevel = 0;
            m_activeBonusMission = currentBonusMission;
        }

        /// <summary>
        /// Adds one unit per qualifying bubble, but only while a mission is set, accepted and has a
        /// non-empty id, and DateTimeOffset.Now has not passed its expiration. A missing database
        /// entry is logged and counts nothing.
        /// </summary>
        private void CheckForBonusMissionProgress(IBubble bubble)
        {
            if (m_activeBonusMission == null || !m_activeBonusMission.playerHasAccepted || String.IsNullOrEmpty(m_activeBonusMission.bonusMissionId))
            {
                return;
            }

            DateTimeOffset expirationDate = m_activeBonusMission.expiration;
            if (DateTimeOffset.Now > expirationDate)
            {
                return;
            }

            BonusMissionData? foundNullableMission = m_bonusMissionDatabase.GetMissionInfo(m_activeBonusMission.bonusMissionId);
            if (!foundNullableMission.HasValue)
            {
                LogIt.Error("LannodexBubbleShooter", "Could not find BonusMissionData for bonusMissionId " + m_activeBonusMission.bonusMissionId);
                return;
            }
            BonusMissionData currentMissionData = foundNullableMission.Value;

            if (BubbleIsGoodForBonusMissionType(currentMissionData.missionType, bubble))
            {
                m_bonusMissionProgressMadeThisLevel++;
                Debug.Log("Progress on bonus mission was detected! Progress made during this level is " + m_bonusMissionProgressMadeThisLevel);
            }
        }

        /// <summary>
        /// Decides by mission type whether one cleared bubble counts. Color missions count plain
        /// bubbles of the listed BubbleColorMask, CollectAnyColor counts any plain bubble, and
        /// CollectMissionItems counts item bubbles. UseSuperAbility never counts here, because
        /// IncrementSuperBonusMissionProgressIfNeeded handles it. Unknown types are logged and
        /// return false.
        /// </summary>
        private bool BubbleIsGoodForBonusMissionType(BonusMissionType missionType, IBubble bubble)
        {
            switch (missionType)
            {
                case BonusMissionType.CollectAnyColor:
                    return bubble.bubbleType == (int)ObjectTypes.Bubble;
                case BonusMissionType.CollectBlueBubbles:
                    return bubble.bubbleType == (int)ObjectTypes.Bubble && bubble.bubbleColorMask == BubbleColorMask.blue;
                case BonusMissionType.CollectGreenBubbles:
                    return bubble.bubbleType == (int)ObjectTypes.Bubble && bubble.bubbleColorMask == BubbleColorMask.green;
                case BonusMissionType.CollectOrangeBubbles:
                    return bubble.bubbleType == (int)ObjectTypes.Bubble && bubble.bubbleColorMask == BubbleColorMask.yellow;
                case BonusMissionType.CollectYellowBubbles:
                    return bubble.bubbleType == (int)ObjectTypes.Bubble && bubble.bubbleColorMask == BubbleColorMask.teal;
                case BonusMissionType.CollectPurpleBubbles:
                    return bubble.bubbleType == (int)ObjectTypes.Bubble && bubble.bubbleColorMask == BubbleColorMask.purple;
                case BonusMissionType.CollectRedBubbles:
                    return bubble.bubbleType == (int)ObjectTypes.Bubble && bubble.bubbleColorMask == BubbleColorMask.red;
                case BonusMissionType.CollectMissionItems:
                    return bubble.bubbleType == (int)ObjectTypes.Item;
                case BonusMissionType.UseSuperAbility:
                    return false;
                default:
                    LogIt.Error("LannodexBubbleShooter", "missionType " + missionType + " is not recognized.");
                    return false;
            }
        }

        private bool IsCollectionBubble(IBubble bubble)
        {
            if (collectionType == typeof(ItemBubble) && bubble is ItemBubble)
            {
                return true;
            }
            if (collectionType == typeof(NpcBubble))
            {
                NpcBubble npcBubble = bubble as NpcBubble;
                if (npcBubble != null && npcBubble.isCenter)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Boosters
        /// <summary>
        /// Replaces the active queue bubble with type 6 and repositions the queue. EndTurnSequence
        /// clears the flag again.
        /// </summary>
        public void ActivateRainbowBubble()
        {
            IsRainbowBoosterActive = true;
            bubbleQueue.ReplaceActiveBubble(6);
            bubbleQueue.Reposition();
            UserLevelStats.boostersUsed_rainbowBubble++;
        }

        /// <summary>
        /// Switches the launcher to an infinite aim line and records the use in UsedBoosters and
        /// UserLevelStats. EndTurnSequence does not clear this flag.
        /// </summary>
        internal void ActivateAimline()
        {
            IsAimLineBoosterActive = true;
            bubbleLauncher.aimLineMode = BubbleLauncher.AimLineMode.infinite;
            IncrementUsedBooster(BoosterType.Aimline);
            UserLevelStats.boostersUsed_aimline = true;
        }

        /// <summary>
        /// Sets the flag, then lets SuperManager insert the super bubble, which it skips if the
        /// meter is not full. It then counts UseSuperAbility mission progress and finally raises
        /// ActionEvent.
        /// </summary>
        public void ActivateSuper()
        {
            IsSuperActive = true;
            super.ActivateSuper(bubbleQueue);
            IncrementSuperBonusMissionProgressIfNeeded();
            ActionEvent.Invoke();
        }

        /// <summary>
        /// Adds one progress unit only when an accepted mission with a known id has the type
        /// UseSuperAbility.
        /// </summary>
        private void IncrementSuperBonusMissionProgressIfNeeded()
        {
            if (m_activeBonusMission == null || !m_activeBonusMission.playerHasAccepted || String.IsNullOrEmpty(m_activeBonusMission.bonusMissionId))
            {
                return;
            }

            BonusMissionData? maybeCurrentMission = m_bonusMissionDatabase.GetMissionInfo(m_activeBonusMission.bonusMissionId);
            if (!maybeCurrentMission.HasValue)
            {
                LogIt.Error("LannodexBubbleShooter", "Unrecognized bonusMissionId " + m_activeBonusMission.bonusMissionId);
                return;
            }

            BonusMissionData currentMissionData = maybeCurrentMission.Value;
            if (currentMissionData.missionType != BonusMissionType.UseSuperAbility)
            {
                return;
            }

            m_bonusMissionProgressMadeThisLevel++;
        }
        #endregion

        /// <summary>
        /// Reused buffer passed by ref to GetAllCellsNonAlloc, so the callee can fill or replace it
        /// instead of the win check building a new array each time.
        /// </summary>
        private IBubble[] m_allBubblesForIsGameWonCheck;
        /// <summary>
        /// Collection levels are won when every goal is complete or the base rule says so. Other
        /// levels are won by the base rule, or when no cell holds an ObjectTypes.Bubble. Only the
        /// first cellCount entries are read, because that is the count GetAllCellsNonAlloc returns.
        /// </summary>
        public override bool IsGameWon()
        {
            if (isCollectionLevel)
            {
                bool hasItemGoalBeenCompleted = HaveGoalsBeenCompleted(m_itemGoals);
                return hasItemGoalBeenCompleted || base.IsGameWon();
            }
            else
            {
                if (base.IsGameWon())
                {
                    return true;
                }

                int cellCount = board.GetAllCellsNonAlloc(ref m_allBubblesForIsGameWonCheck);
                for (int i = 0; i < cellCount; i++)
                {
                    if (m_allBubblesForIsGameWonCheck[i].bubbleType == (int)ObjectTypes.Bubble)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// True only when each goal's currentQuantity has reached its totalQuantity. A null or
        /// empty array logs an error and returns false, so a collection level with no goals depends
        /// on base.IsGameWon.
        /// </summary>
        private bool HaveGoalsBeenCompleted(ItemGoal[] collectionGoals)
        {
            if (collectionGoals == null || collectionGoals.Length <= 0)
            {
                LogIt.Error("LannodexBubbleShooter", "Checking for collection goal completion when we have a null or empty collectionGoals");
                return false;
            }
            for (int i = 0; i < collectionGoals.Length; i++)
            {
                if (collectionGoals[i].currentQuantity < collectionGoals[i].totalQuantity)
                {
                    return false;
                }
            }
            return true;
        }


        #region Super and Boosters
        #region Boosters
        /// <summary>
        /// Set by ActivateRainbowBubble and cleared by EndTurnSequence.
        /// </summary>
        public bool IsRainbowBoosterActive
        {
            get
            {
                return m_isRainbowBoosterActive;
            }
            private set
            {
                m_isRainbowBoosterActive = value;
            }
        }

        public bool IsAimLineBoosterActive
        {
            get
            {
                return m_isAimLineBoosterActive;
            }
            private set
            {
                m_isAimLineBoosterActive = value;
            }
        }
        #endregion

        #region Super
        /// <summary>
        /// Set by ActivateSuper and cleared by EndTurnSequence.
        /// </summary>
        public bool IsSuperActive
        {
            get
            {
                return m_isSuperActive;
            }
            private set
            {
                m_isSuperActive = value;
            }
        }
        #endregion
        #endregion

        #region Used Boosters
        /// <summary>
        /// Progress units earned since the last TrackBonusMission call.
        /// </summary>
        public int bonusMissionProgressMadeThisLevel
        {
            get
            {
                return m_bonusMissionProgressMadeThisLevel;
            }
        }


        /// <summary>
        /// Adds one to the stored count, starting from 0 for a type not seen yet: the first Aimline
        /// use stores 1 and the next stores 2.
        /// </summary>
        public void IncrementUsedBooster(BoosterType type)
        {
            int count;
            if (!m_usedBoosters.TryGetValue(type, out count))
            {
                count = 0;
            }
            m_usedBoosters[type] = count + 1;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later increments and the
        /// clearing done by Initialize.
        /// </summary>
        public Dictionary<BoosterType, int> UsedBoosters
        {
            get
            {
                return m_usedBoosters;
            }
        }
        #endregion

        /// <summary>
        /// Only sets the per-turn count to zero, then finishes at once.
        /// </summary>
        protected override IEnumerator StartTurnSequence()
        {
            nonThrownBubblesPoppedThisTurn = 0;
            yield break;
        }

        /// <summary>
        /// This method is not an iterator, so the flags are cleared as soon as it is called, before
        /// the base sequence's enumerator is stepped.
        /// </summary>
        protected override IEnumerator EndTurnSequence()
        {
            if (IsRainbowBoosterActive)
            {
                IsRainbowBoosterActive = false;
            }
            if (IsSuperActive)
            {
                IsSuperActive = false;
            }
            return base.EndTurnSequence();
        }

        /// <summary>
        /// Compares the level's gameMode string with enum names, so a level is a collection level
        /// only in RescueMivilin or BossWithNpc mode.
        /// </summary>
        private bool IsCollectionLevel(ILevelData lData)
        {
            LannodexLevelData lannodexLevelData = lData as LannodexLevelData;
            if (lannodexLevelData == null)
            {
                Debug.LogError("How did this happen? LannodexBubbleShooter.CheckIsRescueLevel(ILevelData) expected type LannodexLevelData but got type " + lData.GetType() + " instead.");
                return false;
            }

            return lannodexLevelData.gameMode == GameMode.RescueMivilin.ToString() || lannodexLevelData.gameMode == GameMode.BossWithNpc.ToString();
        }

        #region Private fields
        private bool m_isRainbowBoosterActive;
        private bool m_isAimLineBoosterActive;
        private bool m_isSuperActive;
        /// <summary>
        /// Set by TrackBonusMission. While it is null, no mission progress is counted.
        /// </summary>
        private ActiveBonusMission m_activeBonusMission;
        private int m_bonusMissionProgressMadeThisLevel;
        /// <summary>
        /// Built in LoadCollectionStuff. CheckForCollectionProgress increments it in place and
        /// IsGameWon reads it.
        /// </summary>
        private ItemGoal[] m_itemGoals;
        /// <summary>
        /// Created or cleared in Initialize, so IncrementUsedBooster needs Initialize to have run
        /// first.
        /// </summary>
        private Dictionary<BoosterType, int> m_usedBoosters;

        /// <summary>
        /// NPC id found on a collection level, or null when the goals come from item bubbles.
        /// </summary>
        public string npcIdToCollect
        {
            get;
            private set;
        }
        #endregion
    }
}
