/*
 * At the start of a boss segment, finds every freeze ball on the board, plays the boss cast
 * animation once, and then has each freeze ball play its own cast animation after it is moved to
 * the back layer in board layer 0. m_freezeBallsCount holds the number of pending freeze-ball
 * animations. Each completion callback unsubscribes and decrements it, and the state finishes when
 * the count reaches zero. When the board has no freeze ball, the state finishes at once.
 */
using System.Collections;
using QuameVio.BubbleShooter;
using HutongGames.PlayMaker;
using UnityEngine;

namespace QuameVio.Lannodex
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterBossOnSegmentLoaded : BubbleShooterAction
    {
        #region implemenation of FsmStateAction

        /// <summary>
        /// Incremented for each freeze ball found and decremented as each cast animation completes.
        /// </summary>
        int m_freezeBallsCount;

        public override void OnEnter()
        {
            base.OnEnter();
            StartCoroutine(CastFreezeBalls());
        }

        #endregion
        
        #region private functions

        IEnumerator CastFreezeBalls()
        {
            // Makes the boss cast happen once: it flips on the first freeze ball, so later balls
            // skip the one-second wait.
            bool bossCastAnimationComplete = false;

            if (bubbleShooter == null || bubbleShooter.board == null)
            {
                LogIt.Error(this, "null bubbleShooter or board");
                yield break;
            }
            
            IBubble[] allBubbles = bubbleShooter.board.cells;
            if (allBubbles == null)
            {
                LogIt.Error(this, "null allBubbles");
                yield break;
            }
            
            m_freezeBallsCount = 0;
            for (int i = 0; i < allBubbles.Length; i++)
            {
                if(allBubbles[i] == null)
                    continue;
                
                FreezeBallBubble foundFreezeBall = allBubbles[i] as FreezeBallBubble;
                if (foundFreezeBall == null)
                {
                    continue;
                }

                m_freezeBallsCount++;
                
                // Begin boss freeze ball animation.
                if (!bossCastAnimationComplete)
                {
                    bossCastAnimationComplete = true;
                    BossBubbleShooter bossShooter = bubbleShooter as BossBubbleShooter;
                    // Only the first freeze ball waits one second for the boss cast before its own
                    // animation. Without a BossBubbleShooter and a controller, nothing waits.
                    if (bossShooter != null && bossShooter.BossAnimController != null && m_freezeBallsCount > 0)
                    {
                        bossShooter.BossAnimController.Cast();
                        yield return new WaitForSeconds(1f);
                    }
                }
                
                // Make the freeze ball appear in the background while the white one appears exploding.
                IBubble underneathBubble = ChangeData(foundFreezeBall);
                
                // Once the cast animation is done, call this.
                foundFreezeBall.CastAnimationCompleted += CastAnimationCompleteForFreezeBall;
                // Subscribing before playing means a completion raised during PlayCastAnimation is
                // still caught.
                foundFreezeBall.PlayCastAnimation(underneathBubble);
            }

            if (m_freezeBallsCount == 0)
            {
                Finish();
            }
        }

        void CastAnimationCompleteForFreezeBall(IBubble bubble)
        {
            (bubble as FreezeBallBubble).CastAnimationCompleted -= CastAnimationCompleteForFreezeBall;
            
            // Unsubscribing above means the same ball cannot decrement the count a second time.
            m_freezeBallsCount--;

            if (m_freezeBallsCount == 0)
            {
                Finish();
            }
        }

        /// <summary>
        /// Reads the layer-0 cell at the freeze ball's position before RemoveCells clears that
        /// position, then writes the freeze ball back into layer 0. The earlier layer-0 occupant is
        /// returned for the cast animation.
        /// </summary>
        IBubble ChangeData(FreezeBallBubble foundFreezeBall)
        {
            IBubble underneathBubble = bubbleShooter.board.GetCell(foundFreezeBall.col, foundFreezeBall.row, 0);
            bubbleShooter.board.RemoveCells(foundFreezeBall.col, foundFreezeBall.row);
            foundFreezeBall.SetToBackLayerForGameplay();
            bubbleShooter.board.SetCell(foundFreezeBall.col, foundFreezeBall.row, foundFreezeBall, 0);
            return underneathBubble;
        }

        #endregion
    }
}
