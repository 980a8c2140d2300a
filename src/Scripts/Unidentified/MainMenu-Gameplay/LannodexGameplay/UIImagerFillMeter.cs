/*
 * Keeps a target value and a shown value for an Image's fill. The fillAmount setter picks a
 * constant speed so the shown value reaches the target in transitionDuration, and Update steps
 * toward it each frame. m_running starts true, so transitions work without calling Begin. After
 * Finish, every new target is shown at once until Begin is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter {
    /// <summary>
    /// A meter drawn by an Image's fill: setting fillAmount moves the fill there, over the transition time when the
    /// transition effect is on, at once otherwise; SetInitialValue jumps there. Finish stops it at its target.
    /// </summary>
    public class UIImagerFillMeter : MonoBehaviour {
        [SerializeField] private Image m_fillImage;
        [SerializeField] private bool m_hasTransitionEffect = true;
        [SerializeField] private float m_transitionDuration = 0.5f;

        private float m_target;
        private float m_current;
        private float m_speed;
        private bool m_running = true;

        public bool hasTransitionEffect {
            get { return m_hasTransitionEffect; }
            set { m_hasTransitionEffect = value; }
        }

        public float transitionDuration {
            get { return m_transitionDuration; }
            set { m_transitionDuration = value; }
        }

        public float fillAmount {
            get { return m_target; }
            set {
                m_target = Mathf.Clamp01(value);
                // Snaps when the effect is off, when the duration is zero or negative (which would
                // otherwise divide by zero), or when the meter is stopped.
                if (!m_hasTransitionEffect || m_transitionDuration <= 0f || !m_running) {
                    Show(m_target);
                } else {
                    // Worked example: shown 0.2, target 0.8, duration 0.5 gives a speed of 1.2 per
                    // second. The speed is recomputed from the current shown value on every set,
                    // so a new target mid-transition still takes the full duration.
                    m_speed = Mathf.Abs(m_target - m_current) / m_transitionDuration;
                }
            }
        }

        public void SetInitialValue(float value) {
            m_target = Mathf.Clamp01(value);
            Show(m_target);
        }

        public void Begin() {
            m_running = true;
        }

        public void Finish() {
            m_running = false;
            Show(m_target);
        }

        private void Update() {
            if (m_running && m_current != m_target) {
                // MoveTowards never overshoots, so the shown value lands exactly on the target and
                // the inequality test then stops further updates.
                Show(Mathf.MoveTowards(m_current, m_target, m_speed * Time.deltaTime));
            }
        }

        private void Show(float value) {
            m_current = value;
            // A missing or destroyed image skips drawing, but m_current still moves so the
            // transition logic keeps running.
            if (m_fillImage) {
                m_fillImage.fillAmount = value;
            }
        }
    }
}
