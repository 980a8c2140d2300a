/*
 * Tracks which board bubbles are vertically inside the main camera's view and tells each one when
 * it crosses the top or bottom edge. It subscribes to the board's add and remove events and keeps
 * each tracked bubble in one of two sets. LateUpdate re-checks both sets and calls
 * HandleOnScreenExit or HandleOnScreenEnter when a bubble's state changes. Bubbles that don't
 * implement IHandleOnOffScreen are ignored.
 */
using System.Collections.Generic;

using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BoardOnScreenDetector : MonoBehaviour
    {
        public Board board;

        #region Bubble Lists
        #region bubblesOnScreen (Getter)

        private HashSet<IHandleOnOffScreen> m_bubblesOnScreen;
        private HashSet<IHandleOnOffScreen> bubblesOnScreen
        {
            get
            {
                if (m_bubblesOnScreen == null) m_bubblesOnScreen = new HashSet<IHandleOnOffScreen>();
                return m_bubblesOnScreen;
            }
        }
        #endregion

        #region bubblesOffScreen (Getter)
        private HashSet<IHandleOnOffScreen> m_bubblesOffScreen;
        private HashSet<IHandleOnOffScreen> bubblesOffScreen
        {
            get
            {
                if (m_bubblesOffScreen == null) m_bubblesOffScreen = new HashSet<IHandleOnOffScreen>();
                return m_bubblesOffScreen;
            }
        }
        #endregion

        #endregion
        #region Screen Dimension (Getters)
        /// <summary>
        /// Screen edges in world y, computed from Camera.main on first use and then cached, so a
        /// later camera move or resize isn't picked up.
        /// </summary>
        private float? m_topOfScreen;
        private float? m_bottomOfScreen;
        private float topOfScreen {
            get { return m_topOfScreen ?? (m_topOfScreen = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height).y).Value; }
        }
        private float bottomOfScreen {
            // Vector3.zero times any number stays zero, so this converts the screen origin, the
            // bottom edge.
            get { return m_bottomOfScreen ?? (m_bottomOfScreen = Camera.main.ScreenToWorldPoint(Vector3.zero * Screen.height).y).Value; }
        }
        #endregion


        void Awake()
        {
            board.BubbleAddedEvent += OnBubbleAdded;
            board.BubbleRemovedEvent += OnBubbleRemoved;
        }

        void OnBubbleRemoved(IBubble bubble)
        {
            IHandleOnOffScreen bubbleToCheck = bubble as IHandleOnOffScreen;
            if (bubbleToCheck == null) return;

            // A removed bubble that was off-screen is told it entered before tracking stops, which
            // leaves it in its on-screen state.
            if (bubblesOffScreen.Contains(bubbleToCheck))
            {
                bubbleToCheck.HandleOnScreenEnter();
                bubblesOffScreen.Remove(bubbleToCheck);
            }

            if (bubblesOnScreen.Contains(bubbleToCheck))
            {
                bubblesOnScreen.Remove(bubbleToCheck);
            }
        }

        void OnBubbleAdded(IBubble bubble)
        {
            IHandleOnOffScreen validBubble = bubble as IHandleOnOffScreen;
            if (validBubble == null) return;
            bubblesOnScreen.Add(validBubble); // Mark it as on-screen as we cannot assume where it's been spawned.
        }

        void OnDestroy()
        {
            board.BubbleAddedEvent -= OnBubbleAdded;
            board.BubbleRemovedEvent -= OnBubbleRemoved;
        }

        void LateUpdate()
        {
            // Changes are collected first and applied after both loops because a HashSet can't be
            // modified while it is being enumerated; this also lets each bubble switch sets at
            // most once per frame.
            var tempListBubblesOnScreen = new List<IHandleOnOffScreen>();
            var tempListBubblesOffScreen = new List<IHandleOnOffScreen>();

            foreach (var bubble in bubblesOnScreen)
            {
                if (IsOnScreen(bubble) == false)
                {
                    bubble.HandleOnScreenExit();
                    tempListBubblesOnScreen.Add(bubble);
                }
            }

            foreach (var bubble in bubblesOffScreen)
            {
                if (IsOnScreen(bubble))
                {
                    bubble.HandleOnScreenEnter();
                    tempListBubblesOffScreen.Add(bubble);
                }
            }

            foreach (var bubble in tempListBubblesOnScreen)
            {
                bubblesOffScreen.Add(bubble);
                bubblesOnScreen.Remove(bubble);
            }

            foreach (var bubble in tempListBubblesOffScreen)
            {
                bubblesOnScreen.Add(bubble);
                bubblesOffScreen.Remove(bubble);
            }
        }

        private bool IsOnScreen(IHandleOnOffScreen handler)
        {
            // Disregarding the x-axis since we don't care if the bubbles are off the right and left of the screen.
            IBubble bubble = handler as IBubble;
            // The comparisons are strict, so a bubble exactly on an edge counts as off-screen. The
            // cast relies on every handler having come in as an IBubble through OnBubbleAdded.
            return bubble.gameObject.transform.position.y < topOfScreen
                && bubble.gameObject.transform.position.y > bottomOfScreen;
        }
    }
}
