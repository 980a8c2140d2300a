/*
 * Level-editor button that cycles a starting-bubble color. A left click steps forward and a right
 * click steps back through the colors taken from the keys of the icons dictionary, wrapping at
 * both ends. Setting activeColorMask does the work: on a real change it raises ColorChangedEvent,
 * swaps which icon object is active, updates the label and moves activeIndex to the new color's
 * position. Awake builds the color list and starts on blue.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class StartingBubbleButton : FullInspector.BaseBehavior, IPointerClickHandler
    {
        public event Action<BubbleColorMask> ColorChangedEvent;

        private BubbleColorMask m_activeColorMask;
        public BubbleColorMask activeColorMask
        {
            get { return m_activeColorMask; }
            set
            {
                var oldValue = m_activeColorMask;
                m_activeColorMask = value;
                // Assigning the current value again does nothing: no event fires and the UI is not
                // updated.
                if (oldValue != m_activeColorMask)
                {
                    if (ColorChangedEvent != null)
                    {
                        ColorChangedEvent(m_activeColorMask);
                    }

                    if (activeIcon != null)
                    {
                        activeIcon.SetActive(false);
                    }

                    GameObject icon = null;
                    if (icons.TryGetValue(activeColorMask, out icon))
                    {
                        activeIcon = icons[activeColorMask];
                        activeIcon.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("Unable to find icon for " + activeColorMask);
                    }

                    // none shows as RANDOM; any other color shows its enum name in upper case, so
                    // blue becomes BLUE.
                    colorName.text = m_activeColorMask == BubbleColorMask.none ? "RANDOM" : m_activeColorMask.ToString().ToUpper();


                    int index = 0;
                    // The scan keeps activeIndex in step when the mask is set from outside the
                    // click handlers; if the color is not in the list, activeIndex keeps its old
                    // value.
                    foreach (BubbleColorMask mask in colors)
                    {
                        if (mask == m_activeColorMask)
                        {
                            activeIndex = index;
                        }
                        index++;
                    }
                }
            }
        }
        /// <summary>
        /// Its keys define the colors the button cycles through; it must be filled before Awake
        /// reads it.
        /// </summary>
        public Dictionary<BubbleColorMask,GameObject> icons;
        public Text colorName;

        private GameObject activeIcon;
        private List<BubbleColorMask> colors;
        private int activeIndex;

        protected override void Awake()
        {
            base.Awake();

            // The cycling order follows the dictionary's key enumeration.
            colors = new List<BubbleColorMask>();

            foreach (var color in icons.Keys)
            {
                colors.Add(color);
            }

            // Blue needs an entry in icons; otherwise the setter logs an error and no icon is
            // shown.
            activeColorMask = BubbleColorMask.blue;
        }

        private void OnLeftClick(PointerEventData eventData)
        {
            // With four colors at index 3, incrementing gives 4, which wraps to 0.
            activeIndex++;
            if (activeIndex >= colors.Count)
            {
                activeIndex = 0;
            }

            activeColorMask = colors[activeIndex];
        }

        private void OnRightClick(PointerEventData eventData)
        {
            // At index 0, decrementing gives -1, which wraps to Count - 1.
            activeIndex--;
            if (activeIndex < 0)
            {
                activeIndex = colors.Count - 1;
            }

            activeColorMask = colors[activeIndex];
        }

        #region IPointerClickHandler implementation

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Middle and other buttons are ignored.
            if(eventData.button == PointerEventData.InputButton.Left)
            {
                OnLeftClick(eventData);
            }
            else if(eventData.button == PointerEventData.InputButton.Right)
            {
                OnRightClick(eventData);
            }
        }

        #endregion
    }
}
