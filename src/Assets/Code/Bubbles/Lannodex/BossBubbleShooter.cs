/*
 * Adds boss-level rules to the segmented shooter. Boss health falls as the required type 88
 * bubbles are dropped, and in the NPC mode the level is won by dropping or popping a center NPC
 * bubble. Load resets the counters before base loading, and the drop and pop handlers update them
 * and raise BossLifeChanged. IsGameWon and IsSegmentClear read those counters, and IsSegmentClear
 * also scans the board. countersRunUpToBossHealth holds the health at which counter attacks were
 * last checked.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    using BubbleShooter;

    public class BossBubbleShooter : SegmentedBubbleShooter
    {
        /// <summary>
        /// Row index from which bubbles may not stay: landed bubbles there are popped, and counter
        /// attacks refuse these rows.
        /// </summary>
        public const int BOTTOM_LINE_FOR_BUBBLES = 12;
        public event Action<float> BossLifeChanged;
        public event System.Action BossCounterActivated;
        
        public BubbleDatabase bubblesDatabase
        {
            get { return bubbleDatabase; }
        }

        public BossAnimationLoader bossAnimationLoader { get; internal set; }
        public BossAnimationController BossAnimController
        {
            get
            {
                // Null while no loader has been assigned.
                return bossAnimationLoader != null ? bossAnimationLoader.bossAnim : null;
            }
        }

        int m_freezeBallsDropped;
        int m_totalBossHealth;

        int m_droppedNpcBubbles;

        bool m_winCheatActivated;

        public override void Load(ILevelData iLevelData, int levelIndex, bool testing)
        {
            levelData = iLevelData as LannodexLevelData;
            // Counters are reset before base.Load. countersRunUpToBossHealth starts at full health
            // 1, so the first health loss is compared against full health.
            m_totalBossHealth = levelData.freezeBallsRequired;
            m_freezeBallsDropped = 0;
            m_droppedNpcBubbles = 0;
            countersRunUpToBossHealth = 1f;

            Debug.Log("BossBubbleShooter set m_freezeBallsDropped to zero and m_totalBossHealth to " + m_totalBossHealth);

            base.Load(iLevelData, levelIndex, testing); 
        }

        public void RaiseBossCounterEvent()
        {
            if (BossCounterActivated != null)
            {
                BossCounterActivated();
            }
        }
        
        protected override void OnBubbleLandedOnBoard(IBubble landedBubble)
        {
            base.OnBubbleLandedOnBoard(landedBubble);
            // A bubble landing at row 12 or beyond is popped immediately, after the base handling.
            if (landedBubble.row >= BOTTOM_LINE_FOR_BUBBLES)
            {
                landedBubble.SchedulePop(0, true);
            }
        }

        protected override void OnBubbleDropped(IBubble bubble)
        {
            // Each type 88 drop lowers bossLife and reports the new value; with 4 required, the
            // first drop reports 0.75.
            if (bubble.bubbleType == 88)
            {
                m_freezeBallsDropped++;
                if (BossLifeChanged != null)
                {
                    float bossLife = this.bossLife;
                    BossLifeChanged(bossLife);
                }
            }
            else if (bubble.bubbleType == 33)
            {
                // A dropped center NpcBubble of type 33 counts toward the NPC win and reports life
                // 0.
                NpcBubble npc = bubble as NpcBubble;
                if (npc != null)
                {
                    if (npc.isCenter)
                    {
                        m_droppedNpcBubbles++;
                        if (BossLifeChanged != null)
                        {
                            BossLifeChanged(0);
                        }
                        
                    }
                }
            }
                    
            base.OnBubbleDropped(bubble);
        }

        protected override void OnBubblePopped(IBubble bubble)
        {
            // Popped center NPC bubbles count toward the same total, without raising
            // BossLifeChanged.
            NpcBubble npc = bubble as NpcBubble;
            if (npc != null)
            {
                if (npc.isCenter)
                {
                    m_droppedNpcBubbles++;
                }
            }

            base.OnBubblePopped(bubble);
        }


        public override bool IsGameWon()
        {
            if (m_winCheatActivated)
                return true;
            
            // The mode is compared as the enum's name string. In BossWithNpc mode, one dropped or
            // popped center NPC wins; otherwise all required type 88 bubbles must drop, for
            // example 3 of 3.
            if (levelData.gameMode == GameMode.BossWithNpc.ToString())
            {
                return m_droppedNpcBubbles > 0;
            }
            else
            {
                return m_freezeBallsDropped >= m_totalBossHealth;
            }
        }

        /// <summary>
        /// Clear once the game is won, or when the board cells hold no type 88 bubble and no center
        /// NPC bubble.
        /// </summary>
        public override bool IsSegmentClear()
        {
            if(IsGameWon())
                return true;
                    
            int freezeBallCount = 0;
            int npcBubbleCount = 0;
            IBubble[] bubbles = board.cells;
            for (int i = 0; i < bubbles.Length; i++)
            {
                if (bubbles[i] == null)
                    continue;

                if (bubbles[i].bubbleType == 88)
                {
                    freezeBallCount++;
                }
                else
                {
                    NpcBubble npc = bubbles[i] as NpcBubble;
                    if (npc != null)
                    {
                        if (npc.isCenter)
                        {
                            npcBubbleCount++;
                        }
                    }
                }
            }
            
            return freezeBallCount <= 0 && npcBubbleCount <= 0;
        }

        public float bossLife
        {
            // Fraction of health left, 1 minus dropped over required: 1 of 4 gives 0.75, and 4 of
            // 4 gives 0.
            get { return 1f - (float)m_freezeBallsDropped / (float)m_totalBossHealth; }
        }

        public float countersRunUpToBossHealth { get; set; }
    }
}
