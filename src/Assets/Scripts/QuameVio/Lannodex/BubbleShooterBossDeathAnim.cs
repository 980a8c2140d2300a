/*
 * PlayMaker action that finds the first BossAnimationController in the scene, plays its death
 * animation and finishes within the same OnEnter.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace QuameVio.Lannodex
{
    [ActionCategory("Bubble Shooter")]
    public class BubbleShooterBossDeathAnim : BubbleShooter.BubbleShooterAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            BossAnimationController bossAnim = Object.FindObjectOfType<BossAnimationController>();
            bossAnim.Die();
            Finish();
        }
    }
}
