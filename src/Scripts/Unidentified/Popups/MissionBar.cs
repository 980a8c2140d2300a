/*
 * Holds one goal's progress and total, rewrites the "progress/total" text whenever either changes,
 * and drives a fill meter with their ratio. UpdateProgress is the animated path. On the first item
 * it reveals the bar through its canvas group alpha. It then moves the meter toward
 * progress/total, and on the last item calls the meter's Finish so the fill jumps to its final
 * value and stops animating.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex {
    /// <summary>One mission goal's bar in the win popup: its icon, "progress/total" and a fill meter.</summary>
    public class MissionBar : MonoBehaviour {
        [SerializeField] private Image m_iconImage;
        [SerializeField] private Text m_progressText;
        [SerializeField] private UIImagerFillMeter m_fillMeter;
        [SerializeField] private Animator m_missionBarAnimator;
        [SerializeField] private CanvasGroup m_missionBarCanvasGroup;

        private int m_progress;
        private int m_total;

        public Animator missionBarAnimator {
            get { return m_missionBarAnimator; }
        }

        public CanvasGroup missionBarCanvasGroup {
            get { return m_missionBarCanvasGroup; }
        }

        public RectTransform iconTransform {
            get { return m_iconImage.rectTransform; }
        }

        public Sprite icon {
            set { m_iconImage.sprite = value; }
        }

        public int progress {
            get { return m_progress; }
            set {
                m_progress = value;
                UpdateText();
            }
        }

        public int total {
            get { return m_total; }
            set {
                m_total = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Takes a fraction, which the meter clamps to 0–1, not an item count.
        /// </summary>
        public void SetInitialValue(float value) {
            m_fillMeter.SetInitialValue(value);
        }

        /// <summary>One more goal item collected; the first one shows the bar, the last one fills it.</summary>
        public void UpdateProgress(int newProgress, bool first, bool last) {
            if (first) {
                m_missionBarCanvasGroup.alpha = 1f;
            }
            progress = newProgress;
            // The total must already be set; for example, 3 of 4 fills to 0.75. A zero total gives
            // 0 instead of dividing by zero.
            m_fillMeter.fillAmount = m_total > 0 ? (float)m_progress / m_total : 0f;
            if (last) {
                // After Finish, the meter shows any later fill change at once instead of animating
                // it.
                m_fillMeter.Finish();
            }
        }

        private void UpdateText() {
            m_progressText.text = m_progress + "/" + m_total;
        }
    }
}
