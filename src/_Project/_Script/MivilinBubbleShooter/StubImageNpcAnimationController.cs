/*
 * Placeholder NPC animation controller whose overrides play nothing and only log a warning naming
 * this object, so callers of the base class can still drive an NPC that has no animations.
 * PlaySuperMivilinAnim calls its finished callback at once, so code waiting on it carries on; Lose
 * does not call its callback. SetSkin logs an error instead of a warning.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class StubImageNpcAnimationController : BaseNpcAnimationController
    {
        [SerializeField]
        Image m_stubImage = null;

        public override void Hit ()
        {
            Debug.LogWarning("Need actual animations for " + name);
        }

        public override void Idle ()
        {
            Debug.LogWarning("Need actual animations for " + name);
        }

        public override void LoopSuperMivilinAnim (string animClipName)
        {
            Debug.LogWarning("Need actual animations for " + name);
        }

        public override void Miss ()
        {
            Debug.LogWarning("Need actual animations for " + name);
        }

        public override void PlaySuperMivilinAnim (string animClipName, Action finishedCallback)
        {
            Debug.LogWarning("Need actual animations for " + name);
            
            // The callback runs synchronously before this method returns; a null callback is
            // allowed.
            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }

        public override void Super ()
        {
            Debug.LogWarning("Need actual animations for " + name);
        }

        public override void Win ()
        {
            Debug.LogWarning("Need actual animations for " + name);
        }

        public override void Lose (Action finishedCallback = null)
        {
            Debug.LogWarning("Need actual animations for " + name);
        }

        public override void SetSkin (string skinName)
        {
            Debug.LogError("StubImageNpcANimationController.SetSkin does nothing.");
        }

    }
}
