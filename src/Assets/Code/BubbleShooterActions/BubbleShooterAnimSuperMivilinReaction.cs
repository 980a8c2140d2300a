/*
 * Picks an end-of-turn reaction animation from how many non-thrown bubbles were popped, then
 * finishes the state at once without waiting for that animation. Five or more pops play Hit, zero
 * or fewer play Miss, and counts from one to four play nothing. Both play methods look the
 * controller up the same way and log a warning and skip when it is missing.
 */
using QuameVio.BubbleShooter;
using HutongGames.PlayMaker;
using UnityEngine;

namespace QuameVio.Lannodex
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterAnimSuperMivilinReaction : BubbleShooterAction
    {
        #region implemenation of FsmStateAction
        
        public override void OnEnter()
        {
            base.OnEnter();

            LannodexBubbleShooter sBubbleShooter = bubbleShooter as LannodexBubbleShooter;
            // Without a LannodexBubbleShooter there is no pop count to read, so the state ends
            // here.
            if (sBubbleShooter == null)
            {
                LogIt.Error(typeof(BubbleShooterAnimSuperMivilinReaction).Name, "Null mivilinShooter");
                Finish();
                return;
            }

            // Example: 7 pops plays Hit, 0 plays Miss, and 3 falls through both branches with no
            // animation.
            if (sBubbleShooter.nonThrownBubblesPoppedThisTurn >= 5)
            {
                PlayHitAnim();
            }
            else if (sBubbleShooter.nonThrownBubblesPoppedThisTurn <= 0)
            {
                PlayMissAnim();
            }
            
            // Finish runs right after the animation is started, so the state machine moves on
            // while it plays.
            Finish();
        }

        void PlayMissAnim()
        {
            Debug.Log("Playing Miss Anim()");
            BaseNpcAnimationController anim = GetAnimController();
            if (anim == null)
            {
                Debug.LogWarning("Cannot find anim.");
                return;
            }

            anim.Miss();
        }
        void PlayHitAnim()
        {
            BaseNpcAnimationController anim = GetAnimController();
            if (anim == null)
            {
                Debug.LogWarning("Cannot find anim.");
                return;
            }

            anim.Hit();
        }
        
        /// <summary>
        /// Same lookup as the lose action: null when the shooter or board cast fails, or when the
        /// board's mivilinAnim is unset.
        /// </summary>
        BaseNpcAnimationController GetAnimController()
        {
            LannodexBubbleShooter sBubbleShooter = bubbleShooter as LannodexBubbleShooter;
		    if (sBubbleShooter != null)
		    {
			    MivilinBoard sBoard = sBubbleShooter.board as MivilinBoard;
			    if (sBoard != null)
			    {
				    if (sBoard.mivilinAnim == null)
				    {
					    UnityEngine.Debug.Log("Cannot find sBoard.anim");
				    }
				    return sBoard.mivilinAnim;
			    }
			    else
			    {
				    UnityEngine.Debug.Log("Could not find sBoard");
			    }
		    }
		    else
		    {
			    UnityEngine.Debug.Log("Could not find mivilinShooter.");
		    }
            return null;
        }
        
        #endregion
        
    }
}
