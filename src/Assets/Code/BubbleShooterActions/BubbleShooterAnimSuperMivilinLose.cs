/*
 * Plays the board's lose animation and finishes the state when the animation reports completion or
 * three seconds pass, whichever comes first. OnEnter starts PlayLoseAnimation. The controller is
 * found by casting the shooter to LannodexBubbleShooter and its board to MivilinBoard. The
 * completion callback sets m_isFinished, so the timeout then skips its own Finish.
 */
using System.Collections;
using QuameVio.BubbleShooter;
using HutongGames.PlayMaker;
using UnityEngine;

namespace QuameVio.Lannodex
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterAnimSuperMivilinLose : BubbleShooterAction
    {
        #region implemenation of FsmStateAction

        public override void OnEnter()
        {
            base.OnEnter();
            StartCoroutine(PlayLoseAnimation());
        }

        #endregion
        
        #region private functions

        /// <summary>
        /// Set true by the completion callback or by the timeout branch, so the three-second
        /// timeout skips its Finish once the animation has already ended.
        /// </summary>
        bool m_isFinished;

        IEnumerator PlayLoseAnimation()
        {
            m_isFinished = false;
            BaseNpcAnimationController anim = GetAnimController();
            if (anim == null)
            {
                LogIt.Error(typeof(BubbleShooterAnimSuperMivilinLose).Name, "null anim on level");
                Finish();
            }
            else
            {
                // Lose is started only after the current frame has finished rendering, not in the
                // frame the state was entered.
                yield return new WaitForEndOfFrame();
                anim.Lose(HandleAnimationFinished);
            }
            
            // Timeout: if the callback has not fired within three seconds, the state finishes
            // anyway.
            yield return new WaitForSeconds(3f);
            if (!m_isFinished)
            {
                m_isFinished = true;
                Finish();
            }
        }

        void HandleAnimationFinished()
        {
            m_isFinished = true;
            Finish();
        }
        
        /// <summary>
        /// Logs which cast failed and returns null when the shooter is not a LannodexBubbleShooter
        /// or its board is not a MivilinBoard. A board whose mivilinAnim is unset also yields null.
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
