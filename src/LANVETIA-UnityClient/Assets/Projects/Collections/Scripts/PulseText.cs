/*
 * Lets any code call the static Pulse to fire the pulse-on trigger on every enabled
 * PulsePlayButton. Each instance joins the shared event while enabled and fires its pulse-off
 * trigger when disabled.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class PulsePlayButton : MonoBehaviour
	{
        [SerializeField]
		private Animator m_pulseAnimation;

        [SerializeField]
        private string m_animationOnName = "PulseOn";

        [SerializeField]
        private string m_animationOffName = "PulseOff";

        public static void Pulse()
        {
            PulseEvent.Invoke();
        }

        /// <summary>
        /// Starts with an empty delegate, so Pulse can invoke it even when no instance is enabled.
        /// </summary>
        private static System.Action PulseEvent = delegate { };

        private void OnEnable()
        {
            PulseEvent += DoPulse;
        }

        private void OnDisable()
        {
            PulseEvent -= DoPulse;
            StopPulse();
        }

        private void DoPulse()
        {
            m_pulseAnimation.SetTrigger(m_animationOnName);
        }

        private void StopPulse()
        {
            m_pulseAnimation.SetTrigger(m_animationOffName);
        }

    }
}
