/*
 * Shows the remaining bubble count from a BubbleQueue as text and, when an Animator is set, as an
 * integer parameter; an infinite queue shows an infinity symbol instead.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BubbleCounterLabel : MonoBehaviour
    {
        [SerializeField]
        private BubbleQueue bubbleQueue;
        [SerializeField]
        private TextMesh textMesh;
        [SerializeField]
        private GameObject infinitySymbol;
        [SerializeField]
        private Animator bubbleCountAnimator;
        [SerializeField]
        private string countParameter;

        private int m_bubbleCount;
        public int bubbleCount {
            get { return m_bubbleCount; }
            // Each assignment rewrites the text and pushes the value to the animator parameter
            // named by countParameter.
            set
            {
                m_bubbleCount = value;
                textMesh.text = "" + m_bubbleCount;
                if (bubbleCountAnimator)
                {
                    bubbleCountAnimator.SetInteger(countParameter, m_bubbleCount);
                }
            }
        }

        void Start()
        {
            // Replaces the serialized TextMesh with the first one found among the children.
            textMesh = GetComponentInChildren<TextMesh>();
            textMesh.text = "" + bubbleQueue.bubbleCount;

            if (bubbleQueue.isBubbleInfinite)
            {
                textMesh.text = string.Empty;
                infinitySymbol.SetActive(true);
            }
            else
            {
                this.bubbleCount = bubbleQueue.bubbleCount;
            }
        }

        void OnEnable()
        {
            if (bubbleQueue)
            {
                // OnEnable runs before Start, so the handler is registered before the initial
                // value is shown.
                bubbleQueue.BubbleCountChangeEvent += this.OnBubbleCountChanged;
            }
        }

        void OnDisable()
        {
            if (bubbleQueue)
            {
                bubbleQueue.BubbleCountChangeEvent -= this.OnBubbleCountChanged;
            }
        }

        void OnBubbleCountChanged(int newAmount)
        {
            // For an infinite queue, count changes never reach the label.
            if (bubbleQueue.isBubbleInfinite) return;

            this.bubbleCount = newAmount;
        }
    }
}
