/*
 * Holds the super bubble color chosen in the level editor and shows the one matching bubble object
 * out of six. NextColor steps through a fixed cycle and raises NewSuperColorPicked. Setting the
 * color property only updates the display, so the level editor's Load can restore a saved color
 * without the picker writing it back as a new pick.
 */
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex {
    public class SuperColorPicker : MonoBehaviour {

        public event System.Action<BubbleColorMask> NewSuperColorPicked;

        #region Private Fields

        [SerializeField]
        private GameObject m_redBubbleObject;

        [SerializeField]
        private GameObject m_blueBubbleObject;

        [SerializeField]
        private GameObject m_greenBubbleObject;

        [SerializeField]
        private GameObject m_purpleBubbleObject;

        [SerializeField]
        private GameObject m_tealBubbleObject;

        [SerializeField]
        private GameObject m_yellowBubbleObject;

        private BubbleColorMask m_color;

        #endregion

        public BubbleColorMask color {
            get { return m_color; }
            set {
                m_color = value;
                ActivateGameObject(m_color);
            }
        }

        /// <summary>
        /// Cycle order: blue, green, purple, red, teal, yellow, then back to blue. Any other value,
        /// including an unset default, jumps to red.
        /// </summary>
        public void NextColor() {
            switch(m_color) {
                case BubbleColorMask.blue:
                    m_color = BubbleColorMask.green;
                    break;
                case BubbleColorMask.green:
                    m_color = BubbleColorMask.purple;
                    break;
                case BubbleColorMask.purple:
                    m_color = BubbleColorMask.red;
                    break;
                case BubbleColorMask.red:
                    m_color = BubbleColorMask.teal;
                    break;
                case BubbleColorMask.teal:
                    m_color = BubbleColorMask.yellow;
                    break;
                case BubbleColorMask.yellow:
                    m_color = BubbleColorMask.blue;
                    break;
                default:
                    Debug.Log("No existing super color found. (Super old level data?) Going to move to red.");
                    m_color = BubbleColorMask.red;
                    break;
            }

            ActivateGameObject(m_color);

            if(NewSuperColorPicked != null) {
                NewSuperColorPicked(m_color);
            }
        }

        /// <summary>
        /// Each object's active state is set from its own comparison, so at most one is shown; a
        /// color outside the six hides them all.
        /// </summary>
        private void ActivateGameObject(BubbleColorMask m_color) {
            m_redBubbleObject.SetActive(m_color == BubbleColorMask.red);
            m_blueBubbleObject.SetActive(m_color == BubbleColorMask.blue);
            m_greenBubbleObject.SetActive(m_color == BubbleColorMask.green);
            m_purpleBubbleObject.SetActive(m_color == BubbleColorMask.purple);
            m_tealBubbleObject.SetActive(m_color == BubbleColorMask.teal);
            m_yellowBubbleObject.SetActive(m_color == BubbleColorMask.yellow);
        }
    }
}
