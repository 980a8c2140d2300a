/*
 * When the boss loses health, launches the counter attacks whose health thresholds were crossed
 * since the last check, placing new bubbles on the board and tweening them in from below the
 * screen. OnEnter records the health range and starts CastCounters. CastCounters first runs
 * UpdateData to create each attack's bubbles and write them into board data, queuing one list per
 * attack, then Animate starts one TweenBubble coroutine per queued bubble. m_bubblesAnimating
 * counts running tweens, and the last tween to end calls Finish. To find a free, supported cell
 * above the bottom line, placement simulates a randomly aimed shot through the launcher.
 */
namespace QuameVio.Lannodex
{
    using System.Collections;
    using System.Collections.Generic;
    using BubbleShooter;
    using HutongGames.PlayMaker;
    using Lannodex;
    using UnityEngine;
    using Random = UnityEngine.Random;

    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterBossOnHealthLoss : BubbleShooterAction
    {
        /// <summary>
        /// Reusable six-entry buffer that GetNeighborIndices fills, created on first use by
        /// CheckForNeighbors.
        /// </summary>
        GridPosition[] m_neighborCheck;
        /// <summary>
        /// Tweens still running. Animate sets it to the total, and each TweenBubble decrements it
        /// once when done.
        /// </summary>
        int m_bubblesAnimating;
        /// <summary>
        /// One list per counter attack, holding the bubbles UpdateData placed for that attack.
        /// </summary>
        Queue<List<IBubble>> m_bubblesToAnimate;
        /// <summary>
        /// Output slot of the single-attack UpdateData, read back by the list-taking UpdateData
        /// after each attack completes.
        /// </summary>
        List<IBubble> m_singleCounterBubbles;
        /// <summary>
        /// Cached on the first entry from the BossBubbleShooter and reused on later entries.
        /// </summary>
        BossAnimationController m_bossAnimationController;

        #region implemenation of FsmStateAction

        public override void OnEnter()
        {
            base.OnEnter();

            // Health values and counter data live on BossBubbleShooter, so any other shooter type
            // ends the state here.
            BossBubbleShooter sBubbleShooter = bubbleShooter as BossBubbleShooter;
            if (sBubbleShooter == null)
            {
                LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Null bossShooter");
                Finish();
                return;
            }

            if (m_bubblesToAnimate == null)
                m_bubblesToAnimate = new Queue<List<IBubble>>();

            m_bubblesToAnimate.Clear();

            // previousHealth is the health at the last counter check and currentHealth the
            // fraction left now. Writing bossLife back means the next entry only sees thresholds
            // crossed after this one, so an attack is not run twice for the same drop.
            float previousHealth = sBubbleShooter.countersRunUpToBossHealth;
            float currentHealth = sBubbleShooter.bossLife;

            sBubbleShooter.countersRunUpToBossHealth = sBubbleShooter.bossLife;

            if (m_bossAnimationController == null)
            {
                if(bubbleShooter as BossBubbleShooter != null)
                    m_bossAnimationController = ((BossBubbleShooter) bubbleShooter).BossAnimController;
            }
            
            // At a quarter of health or less, low-health plays on every entry while that holds.
            if (currentHealth <= 0.25f && m_bossAnimationController)
            {
                m_bossAnimationController.LowHealth();
            }

            StartCoroutine(CastCounters(previousHealth, currentHealth));
        }

        #endregion
        
        #region private functions

        IEnumerator CastCounters(float previousBossHealth, float currentBossHealth)
        {
            // An empty list here leads to no queued bubbles, and CastCounters then finishes the
            // state itself.
            List<CounterAttackSetting> counterAttacksToPerform = GetCounterAttacksToPerform(previousBossHealth, currentBossHealth);
           
            // Update the data and prepare the list of bubbles so they can be animated in.
            yield return StartCoroutine(UpdateData(counterAttacksToPerform));
            
            // Animate the bubbles into position.
            yield return StartCoroutine(Animate(m_bubblesToAnimate));

            // Animate returns after one frame while its tweens keep running. If no tween was
            // started the counter is zero and the state ends here; otherwise the last tween ends
            // it.
            if (m_bubblesAnimating <= 0)
            {
                Finish();
            }
        }

        IEnumerator Animate(Queue<List<IBubble>> m_bubblesToAnimate)
        {
            Debug.LogWarning("Animate not implemented yet.");
            
            // Count is taken before the loop because each Dequeue shrinks the queue.
            int queueCount = m_bubblesToAnimate.Count;
            
            // Raise boss animation event so they can start animating the boss.
            if (queueCount > 0)
            {
                // The counter event and the raise-bubbles animation fire only when at least one
                // attack produced bubbles.
                if (bubbleShooter as BossBubbleShooter != null)
                    ((BossBubbleShooter) bubbleShooter).RaiseBossCounterEvent();

                if (m_bossAnimationController)
                    m_bossAnimationController.RaiseBubbles();
            }

            // The whole total is added before any tween can finish: every TweenBubble waits at
            // least once before decrementing, so the count cannot reach zero while the loop is
            // still starting tweens.
            m_bubblesAnimating = 0;
            for (int i = 0; i < queueCount; i++)
            {
                List<IBubble> counterAttackBubbles = m_bubblesToAnimate.Dequeue();
                m_bubblesAnimating += counterAttackBubbles.Count;
                for (int j = 0; j < counterAttackBubbles.Count; j++)
                {
                    StartCoroutine(TweenBubble(counterAttackBubbles[j]));
                }
            }
            yield return null; // Just here to make compiler happy with needing to have a yield return.
        }

        IEnumerator TweenBubble(IBubble bubble)
        {
            // The bubble art's local position at this moment, after data placement and board
            // repositioning, is the resting point the tween ends at.
            Vector3 targetLocalPosition = bubble.bubbleArt.transform.localPosition;
            Vector3 startLocalPosition = targetLocalPosition;
            // The start uses a random horizontal viewport position with y = -1, one viewport
            // height below the bottom edge, before being converted out of viewport space.
            startLocalPosition.x = Random.value;
            startLocalPosition.y = -1f;

            startLocalPosition = Camera.main.ViewportToWorldPoint(startLocalPosition);
            startLocalPosition = bubble.bubbleArt.transform.InverseTransformDirection(startLocalPosition);
            
            const float TAKE_TIME = 0.6666f;
            
            float elapsedTweenTime = 0;
            
            bubble.bubbleArt.transform.localPosition = startLocalPosition;
            // Near-zero scale keeps the bubble invisible during the stagger wait; scale then grows
            // with the same eased t used for position.
            bubble.bubbleArt.transform.localScale = 0.00001f * Vector3.one;
            
            // Stagger tween start.
            yield return new WaitForSeconds(0.33333f * Random.value);
            
            // The stagger is 0 to about 0.33 s and the tween runs about 0.67 s, so each bubble
            // settles within about one second of starting. The ease moves fast at first and slows
            // near the end.
            while (elapsedTweenTime < TAKE_TIME)
            {   
                float t = Interpolate.EaseOutExpo(0f, 1f, elapsedTweenTime, TAKE_TIME);
                bubble.bubbleArt.transform.localPosition = Vector3.Lerp(startLocalPosition, targetLocalPosition, t);
                bubble.bubbleArt.transform.localScale = t * Vector3.one;
                elapsedTweenTime += Time.deltaTime;
                yield return null;
            }
            
            // The loop exits with elapsed time at or past TAKE_TIME without a final step, so the
            // exact target and full scale are set here.
            bubble.bubbleArt.transform.localPosition = targetLocalPosition;
            bubble.bubbleArt.transform.localScale = Vector3.one;

            // The last tween to end finishes the state.
            m_bubblesAnimating--;

            if(m_bubblesAnimating <= 0)
                Finish();
        }

        IEnumerator UpdateData(List<CounterAttackSetting> counterAttacksToPerform)
        {
            // One physics step passes before anything is placed.
            yield return new WaitForFixedUpdate();
            
            // A fresh queue is built here; this is the one CastCounters hands to Animate.
            m_bubblesToAnimate = new Queue<List<IBubble>>();
            for (int i = 0; i < counterAttacksToPerform.Count; i++)
            {
                m_singleCounterBubbles = null;
                yield return StartCoroutine(UpdateData(counterAttacksToPerform[i]));

                // An attack that was cancelled or placed nothing leaves an empty list, which is
                // not queued, so Animate only sees lists with bubbles.
                if(m_singleCounterBubbles != null && m_singleCounterBubbles.Count > 0)
                    m_bubblesToAnimate.Enqueue(m_singleCounterBubbles);
            }
            
            // Give the board another shove.
            bubbleShooter.board.RepositionBubbles();
        }
        
        // Create a single counter attack.
        IEnumerator UpdateData(CounterAttackSetting counterAttack)
        {
            // Allocated before any check, so the caller reads an empty list when a check below
            // cancels the attack.
            m_singleCounterBubbles = new List<IBubble>();
            
            if (!counterAttack.enabled)
            {
                Debug.LogWarning("Cancelling counter attack because it is not enabled.");
                yield break;
            }
            
            // healthPercent must lie strictly between 0 and 100; 0, 100 or 120 cancel the attack.
            if (counterAttack.healthPercent <= 0 || counterAttack.healthPercent >= 100)
            {
                Debug.LogWarning("Cancelling counter attack because healthPercent is not a valid value. " + counterAttack.healthPercent);
                yield break;
            }
            
            if (counterAttack.numberOfAttacks <= 0)
            {
                Debug.LogWarning("Canceling counter attack because numberOfAttacks is " + counterAttack.numberOfAttacks);
                yield break;
            }
        
            // Each pass places one counter bubble and possibly one cover over it, so an attack can
            // add up to twice numberOfAttacks bubbles to its list.
            for (int n = 0; n < counterAttack.numberOfAttacks; n++)
            {
                // Get the new counter bubble.
                IBubble newCounterBubble = GetCounterAttackBubble(counterAttack);
                if (newCounterBubble == null)
                {
                    LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Null counterBubbles[n]");
                    continue;
                }
                
                m_singleCounterBubbles.Add(newCounterBubble);

                // Hidden at near-zero scale until TweenBubble grows it.
                newCounterBubble.bubbleArt.transform.localScale = 0.00001f * Vector3.one;
                
                // Get Attack Coordinates
                GridPosition attackPosition = GetValidAttackPosition();
                // A failed aim is retried up to ten more times, eleven attempts in all, each with
                // a fresh random angle.
                if (attackPosition == null)
                {
                    LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Null attackPosition");
                    
                    // Try again up to 10 times.
                    for(int j = 0; j < 10; j++)
                    {
                        attackPosition = GetValidAttackPosition();
                        if (attackPosition != null)
                        {
                            break;
                        }
                    }
                    if (attackPosition == null)
                    {
                        LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Null attackPosition after 10 tries. Popping the bubble");
                        // When no cell was found, the bubble is scheduled to pop immediately and
                        // the loop moves on to the next pass.
                        newCounterBubble.SchedulePop(0, true);
                        continue;
                    }
                }

                // Placement has to come first because the cover check reads the bubble's new col
                // and row.
                PlaceBubbleInData(newCounterBubble, attackPosition);
                yield return new WaitForFixedUpdate();//Need new collider on the bottom bubbles to be set for the cover position.
                
                // Set cover
                IBubble coverBubble = CreateAndPlaceCoverIfNeeded(newCounterBubble, counterAttack);
                // The cover joins the same attack's list, so it is tweened in alongside the bubble
                // it sits on.
                if(coverBubble != null)
                    m_singleCounterBubbles.Add(coverBubble);
            }

            // Only logged; the empty list is still left for the caller, which skips queuing it.
            if (m_singleCounterBubbles.Count <= 0)
            {
                LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Counter ended up with zero counter bubbles.");
            }
        }

        /// <summary>
        /// Returns the cover only when one was created. It returns null for a bubble without a
        /// valid cell, a bubble that is not a ColoredBubble, a cell with no support, or a roll that
        /// misses coverPercent.
        /// </summary>
        IBubble CreateAndPlaceCoverIfNeeded(IBubble newCounterBubble, CounterAttackSetting counterAttack)
        {
            if (newCounterBubble.col < 0 || newCounterBubble.row < 0)
            {
                LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Attempting to place cover over newCounterBubble which has col " + newCounterBubble.col + " and row " + newCounterBubble.row);
                return null;
            }

            if (newCounterBubble is ColoredBubble == false)
            {
                return null;
            }

            // A cover is only placed where the counter bubble has support: row 0 or an occupied
            // neighbor.
            bool foundNeighbors = CheckForNeighbors(new GridPosition(newCounterBubble.col, newCounterBubble.row));

            if (!foundNeighbors)
            {
                LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "CoverBubble is attempting to go where there are no neighbors.");
                return null;
            }

            // Random.Range with ints excludes 100, giving 0 to 99. A coverPercent of 30 passes on
            // rolls 0 to 29, a 30 percent chance, and 100 or more always covers.
            int randomCoverPercent = Random.Range(0, 100);
            if (randomCoverPercent < counterAttack.coverPercent)
            {
                // Type 12 is fetched and cast to CoverBubble; it takes the colored bubble's col
                // and row but is set on its own layer.
                CoverBubble coverBubble = GetBubbleInstance(12) as CoverBubble;
                coverBubble.col = newCounterBubble.col;
                coverBubble.row = newCounterBubble.row;
                bubbleShooter.board.SetCell(coverBubble.col, coverBubble.row, coverBubble, coverBubble.layer);

                coverBubble.bubbleArt.transform.localScale = 0.00001f * Vector3.one;
                
                // Give the board another shove so the cover is where it should be.
                bubbleShooter.board.RepositionBubbles();

                return coverBubble;
            }

            return null;
        }

        /// <summary>
        /// Writes the bubble into board data at the given position, then moves its GameObject to
        /// the matching world point of the bubble container, so data and visual position agree.
        /// </summary>
        void PlaceBubbleInData(IBubble bubble, GridPosition attackPosition)
        {
            if (bubble == null)
            {
                LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "PlaceBubbleInData received a null bubble.");
                return;
            }
            
            bubble.col = attackPosition.col;
            bubble.row = attackPosition.row;

            bubbleShooter.board.SetCell(attackPosition, bubble, bubble.layer);

            // The board-space position is relative to bubbleContainer, so TransformPoint turns it
            // into the world point the GameObject needs.
            Vector2 boardPosition = bubbleShooter.board.GetPositionOnBoard(attackPosition);
            Vector3 newWorldPosition = bubbleShooter.board.bubbleContainer.TransformPoint(boardPosition);
            bubble.gameObject.transform.position = newWorldPosition;
        }

        /// <summary>
        /// Simulates a shot from the lower middle of the screen, viewport (0.5, 0.25), to find
        /// where a launched bubble would settle. It returns null when no usable cell results.
        /// </summary>
        GridPosition GetValidAttackPosition()
        {
            // Bottom of the screen to aim from.
            Vector2 trajectoryOrigin = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.25f, 0));

            // North will always be PI / 2.
            float randomAngle = UnityEngine.Random.Range(35f, 145f);
            // The angle runs from 35 to 145 degrees, a cone 55 degrees either side of straight up;
            // for example, 35 degrees gives direction (0.82, 0.57).
            randomAngle = Mathf.Deg2Rad * randomAngle;
            Vector2 trajectoryDirection = new Vector2(Mathf.Cos(randomAngle), Mathf.Sin(randomAngle));
            trajectoryDirection = trajectoryDirection.normalized;
            List<Vector2> trajectory = new List<Vector2>();
            if (bubbleShooter.bubbleLauncher.GetTrajectory(trajectoryOrigin, trajectoryDirection, false, out trajectory))
            {
                // The last point of the trajectory is where the shot ends, and it is then snapped
                // to the nearest free board cell.
                Vector2 destination = trajectory[trajectory.Count - 1];

                GridPosition foundPosition;
                if (bubbleShooter.bubbleLauncher.board.GetNearestAvailableIndexFromWorldPoint(destination, out foundPosition))
                {
                    // A negative col or row means the snap gave no real cell.
                    if (foundPosition.col < 0 || foundPosition.row < 0)
                    {
                        LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Trajectory gave us col " + foundPosition.col + " row " + foundPosition.row);
                        return null;
                    }

                    // An unsupported cell is drawn briefly in red in the scene view and refused.
                    bool foundNeighbors = CheckForNeighbors(foundPosition);

                    if (!foundNeighbors)
                    {
                        Debug.DrawLine(destination + Vector2.up, destination - Vector2.up, Color.red, 1f);
                        LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Boss counter is trying to place a bubble at " + foundPosition.col + ", " + foundPosition.row + " where there are no neighbors.");
                        return null;
                    }

                    // Rows at or past BOTTOM_LINE_FOR_BUBBLES (12) are refused, the same rows
                    // where BossBubbleShooter pops landed bubbles.
                    if (foundPosition.row >= BossBubbleShooter.BOTTOM_LINE_FOR_BUBBLES)
                    {
                        Debug.Log("Found a place below the minimum line for bubbles on board. Cannot place bubbles here.");
                        return null;
                    }

                    return foundPosition;
                }

                LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Could not foundPosition from trajectory");
                return null;
            }

            LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Failed to get trajectory");
            return null;
        }

        /// <summary>
        /// A cell counts as supported when it is in row 0 or any of the six neighbor indices holds
        /// a layer-0 bubble.
        /// </summary>
        bool CheckForNeighbors(GridPosition foundPosition)
        {
            if (foundPosition.row == 0)
            {
                return true;
            }
            
            // Allocated once and refilled on each call instead of allocating per check.
            if (m_neighborCheck == null)
            {
                m_neighborCheck = new GridPosition[6];
                for (int i = 0; i < m_neighborCheck.Length; i++)
                {
                    m_neighborCheck[i] = new GridPosition();
                }
            }
            bubbleShooter.board.GetNeighborIndices(foundPosition, m_neighborCheck);
            for (int i = 0; i < m_neighborCheck.Length; i++)
            {
                if (bubbleShooter.board.GetCell(m_neighborCheck[i], 0) != null)
                {
                    // Found a neighbor.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Weighted random choice over nine weights: the roll is reduced by each weight in turn,
        /// and the first weight that brings it to zero or below wins. Example: blue 2, chompy 3,
        /// others 0 gives a roll of 1 to 5. A roll of 4 minus 2 leaves 2, then minus 3 leaves -1,
        /// so chompy's type 5 is returned. Colored results use type 1 with a color mask set.
        /// </summary>
        IBubble GetCounterAttackBubble(CounterAttackSetting counterAttack)
        {
            // Get a random number from 1 to max weight.
            int maxWeight = counterAttack.blueWeight
                + counterAttack.chompyWeight
                + counterAttack.dragonFlyWeight
                + counterAttack.greenWeight
                + counterAttack.purpleWeight
                + counterAttack.redWeight
                + counterAttack.stoneWeight
                + counterAttack.tealWeight
                + counterAttack.yellowWeight;

            // Random.Range's int form excludes its maximum, so the roll runs from 1 to maxWeight.
            int randomColorNumber = Random.Range(1, maxWeight + 1);

            randomColorNumber -= counterAttack.blueWeight;
            if (randomColorNumber <= 0)
            {
                IBubble bubble = GetBubbleInstance(1);
                bubble.bubbleColorMask = BubbleColorMask.blue;
                return bubble;
            }

            randomColorNumber -= counterAttack.chompyWeight;
            if (randomColorNumber <= 0)
            {
                return GetBubbleInstance(5);
            }

            randomColorNumber -= counterAttack.dragonFlyWeight;
            if (randomColorNumber <= 0)
            {
                return GetBubbleInstance(11);
            }

            randomColorNumber -= counterAttack.greenWeight;
            if (randomColorNumber <= 0)
            {
                IBubble bubble = GetBubbleInstance(1);
                bubble.bubbleColorMask = BubbleColorMask.green;
                return bubble;
            }

            randomColorNumber -= counterAttack.purpleWeight;
            if (randomColorNumber <= 0)
            {
                IBubble bubble = GetBubbleInstance(1);
                bubble.bubbleColorMask = BubbleColorMask.purple;
                return bubble;
            }

            randomColorNumber -= counterAttack.redWeight;
            if (randomColorNumber <= 0)
            {
                IBubble bubble = GetBubbleInstance(1);
                bubble.bubbleColorMask = BubbleColorMask.red;
                return bubble;
            }

            randomColorNumber -= counterAttack.stoneWeight;
            if (randomColorNumber <= 0)
            {
                return GetBubbleInstance(8);
            }

            randomColorNumber -= counterAttack.tealWeight;
            if (randomColorNumber <= 0)
            {
                IBubble bubble = GetBubbleInstance(1);
                bubble.bubbleColorMask = BubbleColorMask.teal;
                return bubble;
            }

            randomColorNumber -= counterAttack.yellowWeight;
            if (randomColorNumber <= 0)
            {
                IBubble bubble = GetBubbleInstance(1);
                bubble.bubbleColorMask = BubbleColorMask.yellow;
                return bubble;
            }

            // Reached when every weight is zero: the roll is then 1, and no subtraction brings it
            // to zero or below.
            LogIt.Error(typeof(BubbleShooterBossOnHealthLoss).Name, "Failed to GetCounterAttackBubble");
            return null;
        }

        /// <summary>
        /// Takes a pooled instance of the given type from the BossBubbleShooter's database, binds
        /// it to this board, records its type and sets its GameObject layer to 9.
        /// </summary>
        IBubble GetBubbleInstance(int bubbleType)
        {
            BossBubbleShooter bossBubbleShooter = bubbleShooter as BossBubbleShooter;

            GameObject instance = PoolManager.GetInstance(bossBubbleShooter.bubblesDatabase.GetBubblePrefab(bubbleType));
            IBubble iBubble = instance.GetComponent<IBubble>();
            iBubble.board = bubbleShooter.board;
            iBubble.bubbleType = bubbleType;
            iBubble.gameObject.layer = 9;
            return iBubble;
        }

        /// <summary>
        /// Collects the enabled attacks whose threshold fraction t satisfies current &lt;= t &lt;
        /// previous. Example: previous 0.8 and current 0.45 take 50 (0.5) and 75 (0.75), but not 90
        /// (0.9) or 40 (0.4).
        /// </summary>
        List<CounterAttackSetting> GetCounterAttacksToPerform(float previousBossHealth, float currentBossHealth)
        {
            List<CounterAttackSetting> counterAttacksToPerform = new List<CounterAttackSetting>();

            BossBubbleShooter bossBubbleShooter = bubbleShooter as BossBubbleShooter;
            if (bossBubbleShooter == null)
            {
                return counterAttacksToPerform;
            }

            LannodexLevelData lannodexLevelData = bossBubbleShooter.levelData;

            if (lannodexLevelData.bossCounterAttacks == null || lannodexLevelData.bossCounterAttacks.Length <= 0)
            {
                return counterAttacksToPerform;
            }
            

            for (int i = 0; i < lannodexLevelData.bossCounterAttacks.Length; i++)
            {
                if (!lannodexLevelData.bossCounterAttacks[i].enabled)
                    continue;

                float healthThreshold = lannodexLevelData.bossCounterAttacks[i].healthPercent / 100f;

                // Will not reach == comparison since the counters start before boss damage.
                bool counterShouldTakePlace = currentBossHealth <= healthThreshold && healthThreshold < previousBossHealth;
                if (counterShouldTakePlace)
                {
                    counterAttacksToPerform.Add(lannodexLevelData.bossCounterAttacks[i]);
                }
            }

            // Ordered by CounterAttackSetting's own comparison, which sets the order in which
            // attacks are built and queued.
            counterAttacksToPerform.Sort();
            return counterAttacksToPerform;
        }

        #endregion
    }
}
