/*
 * PlayMaker action that casts its bubbleShooter to BossBubbleShooter and asks that shooter's
 * loader to load the boss animation, finishing from the load callback. When the shooter is not a
 * boss shooter or has no loader, it logs and finishes at once.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace QuameVio.Lannodex
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterBossInstantiateAnim : BubbleShooter.BubbleShooterAction
    {
        BossBubbleShooter bossShooter;

        public override void OnEnter()
        {
            base.OnEnter();
            bossShooter = bubbleShooter as BossBubbleShooter;
            if(bossShooter == null)
            {
                LogIt.Error("BubbleShooterBossInstantiateAnim", "Could not find a BossBubbleShooter");
                Finish();
                return;
            }
            if(bossShooter.bossAnimationLoader == null)
            {
                LogIt.Error(this, "null bossAnimationLoader");
                Finish();
                return;
            }

            bossShooter.bossAnimationLoader.LoadGargamelAnimation(HandleBossAnimationLoaded);
        }

        /// <summary>
        /// Always finishes the action, even when loading failed; both checks only log.
        /// </summary>
        void HandleBossAnimationLoaded(BossAnimationController bossAnim)
        {
            if(bossAnim == null)
            {
                LogIt.Error("BubbleShooterBossInstantiateAnim", "Error instantiating bossAnim");
            }
            if(bossShooter.BossAnimController == null)
            {
                LogIt.Error(this, "null BossAnimController");
            }
            Finish();
        }
    }
}
