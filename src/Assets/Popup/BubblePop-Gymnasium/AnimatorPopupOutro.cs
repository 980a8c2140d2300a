/*
 * Turns entering and leaving this animator state into the outro start and outro end events of the
 * AnimatorPopup on the animated object, and does nothing when none is attached.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// One instance serves every animator, so the popup is looked up on each call.
	/// </summary>
	[SharedBetweenAnimators]
	public class AnimatorPopupOutro : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            AnimatorPopup targetPopup = animator.GetComponent<AnimatorPopup>();

            if(targetPopup)
            {
                targetPopup.DispatchOutroStartEvent();
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            AnimatorPopup targetPopup = animator.GetComponent<AnimatorPopup>();

            if(targetPopup)
            {
                targetPopup.DispatchOutroEndEvent();
            }
        }
    }
}
