/*
 * Shows how many bubbles remain for an objective as the number followed by the localized
 * "left_text" string; every assignment to quantityLeft rewrites the label at once.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using DG.Tweening;

namespace QuameVio.Lannodex {
    public class SingleBubbleObjectiveHud : MonoBehaviour {
        [SerializeField] private Text m_objectiveText;

        private int m_quantityLeft;

        public int quantityLeft {
            get { return m_quantityLeft; }
            set {
                m_quantityLeft = value;
                UpdateObjectiveText();
            }
        }

        void UpdateObjectiveText() {
            m_objectiveText.text = quantityLeft + " " + Localization.GetText("left_text");
        }
    }
}
