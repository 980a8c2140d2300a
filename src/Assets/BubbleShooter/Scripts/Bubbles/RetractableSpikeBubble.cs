/*
 * A colored layer bubble whose spikes switch on and off at every turn end. While on, it holds a
 * lock on itself and pops any touching bubble whose exact type is ColoredBubble. Its on state is
 * saved and restored, and the animator's On flag follows that state, including after the art is
 * replaced.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class RetractableSpikeBubble : ColoredBubble, IHandleTurnEnd, IHandleBubbleTouchAfterActivation
    {
        private bool m_isOn;

        public override bool isLayer { get { return true; } }

        public bool isOn
        {
            get { return m_isOn; }
            // A lock is added only on an off-to-on change and removed only on an on-to-off change,
            // so setting the same value twice leaves the lock count unchanged.
            set
            {
                if (!m_isOn && value != false)
                {
                    AddLock();
                }
                else if (m_isOn && !value)
                {
                    RemoveLock();
                }

                m_isOn = value;
                if (bubbleArt)
                {
                    Animator animator = bubbleArt.GetComponent<Animator>();
                    if (animator)
                    {
                        animator.SetBool("On", m_isOn);
                    }
                }
            }
        }

        public virtual void OnTurnEnd()
        {
            if(isDropped || isScheduledToPop || isPopped)
            {
                return;
            }
            isOn = !isOn;
        }

        public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
        {
            if(!isOn)
            {
                return;
            }
            
            if(bubble.isPopped || bubble.isScheduledToPop)
            {
                return;
            }

            // This is an exact type comparison, so subclasses of ColoredBubble, including this
            // class, are not popped.
            if (!object.ReferenceEquals(bubble.GetType(),typeof(ColoredBubble)))
            {
                return;
            }

            if(!isOn && !isPoppable)
            {
                return;
            }

            bubble.Pop();
        }

        public override void Load(Dictionary<string, object> saveData)
        {
            base.Load(saveData);
            // This runs after base loading so the setter can add the lock and update the animator
            // for the restored state.
            isOn = (bool)saveData["isOn"];
        }

        public override Dictionary<string, object> GetSaveData()
        {
            Dictionary<string, object> saveData = base.GetSaveData();
            saveData.Add("isOn", isOn);
            return saveData;
        }

        protected override void SetArt(GameObject artPrefab, Transform artPlacement)
        {
            // New art comes with a fresh animator, so the current on state is pushed to it here.
            base.SetArt(artPrefab, artPlacement);
            if (bubbleArt)
            {
                Animator animator = bubbleArt.GetComponent<Animator>();
                if (animator)
                {
                    animator.SetBool("On", m_isOn);
                }
            }
        }
    }
}
