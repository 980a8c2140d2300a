/*
 * PlayMaker action that polls on every update until the boss shooter's BossAnimController is
 * non-null, then plays Intro and finishes. Until then it stays active, and exceptions from either
 * method are caught and logged so polling continues on the next update.
 */
using HutongGames.PlayMaker;
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterBossIntroAnim : BubbleShooter.BubbleShooterAction
    {
        public override void OnUpdate()
        {
            try
            {
                base.OnUpdate();
                BossAnimationController bossAnim = GetBossAnim();
                if(bossAnim != null)
                {
                    bossAnim.Intro();
                    Finish();
                }
            }
            catch(Exception ex)
            {
                LogIt.Error(this, "OnUpdate received " + ex + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Returns null for a shooter that is not a BossBubbleShooter or when the lookup throws,
        /// and either case keeps OnUpdate polling.
        /// </summary>
        BossAnimationController GetBossAnim()
        {
            try
            {
                BossBubbleShooter bossShooter = bubbleShooter as BossBubbleShooter;
                if(bossShooter == null)
                {
                    LogIt.Error(this, "null bossShooter");
                    return null;
                }
                return bossShooter.BossAnimController;
            }
            catch(Exception ex)
            {
                LogIt.Error(this, "GetBossAnim received " + ex + ": " + ex.Message);
                return null;
            }
        }
    }
}
