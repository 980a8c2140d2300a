using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Keeps a stack of popups where only the top one is shown. Only one intro or outro runs at a
    /// time, and each one that ends opens the next top popup.
    /// </summary>
    public class PopupManager : MonoBehaviour
    {
        /// <summary>
		/// The popup stack. The last popup is the active popup.
		/// i.e. [B, A]
		/// </summary>
		private List<IPopup> m_popupStack;
		private List<IPopup> popupStack
		{
			get
			{
				if(m_popupStack == null)
				{
					m_popupStack = new List<IPopup>();
				}

				return m_popupStack;
			}
		}

		/// <summary>
		/// Starts at -1 so that a call on frame 0 still passes the once-per-frame check in
		/// OpenPopup.
		/// </summary>
		private int frameLastPopupOpened = -1;

		public IPopup activePopup
		{
			get
			{
				if(popupStack.Count > 0)
				{
					return popupStack[popupStack.Count - 1];
				}

				return null;
			}
		}

		public bool isTransitioningIn { get; private set; }
        public bool isTransitioningOut { get; private set; }

        public bool isTransitioning { 
            get {
                return isTransitioningIn || isTransitioningOut;
            }
        }

		public event Action<IPopup> PopupIntroEndEvent;
		public event Action<IPopup> PopupOutroEndEvent;
		public event Action<IPopup> PopupIntroStartEvent;
		public event Action<IPopup> PopupOutroStartEvent;

		/// <summary>
		/// This should never have 2+ instances in the scene.
		/// </summary>
		void Awake()
		{
			isTransitioningIn = false;
			isTransitioningOut = false;
		}

		/// <summary>
		/// Use for high priority popups such as a daily gift notification.
		/// </summary>
		/// <param name="popup">High priority popup.</param>
		public void OpenAndGoToFrontOfQueue(IPopup popup)
		{
            LogIt.Log(Time.frameCount + " PopupManager is queueing and opening " + popup);
            // Check for duplicate
            if(!popupStack.Contains(popup))
            {
                popup.IntroEndEvent += OnPopupIntroEnded;
                popup.OutroEndEvent += OnPopupOutroEnded;
                popup.IntroStartEvent += OnPopupIntroStarted;
                popup.OutroStartEvent += OnPopupOutroStarted;
            }
            else
            {
                LogIt.Error("PopupManager", "Why are we double adding " + popup + " to the stack?");
            }

            // A popup already in the stack is added again. Its handlers are not subscribed twice,
            // so each of its events still fires once.
            popupStack.Add(popup);

			// If this is the only popup to show
			if(popupStack.Count == 1)
			{
				// Open immediately
				Open(popup);
			}
			// 2+ popup instances are active
			else
			{
                // Close the active popup
				Close(popupStack[popupStack.Count - 2], false);
			}
		}

        public void OpenPopup(IPopup popup)
        {
            LogIt.Log(Time.frameCount + " PopupManager is opening " + popup);
            // Only the first OpenPopup call in a frame takes effect. Later calls in the same frame
            // are dropped after being logged.
            if (Time.frameCount <= frameLastPopupOpened)
            {
                return;
            }
            frameLastPopupOpened = Time.frameCount;
            // Check for duplicate
            if (!popupStack.Contains(popup))
            {
                popup.IntroEndEvent += OnPopupIntroEnded;
                popup.OutroEndEvent += OnPopupOutroEnded;
                popup.IntroStartEvent += OnPopupIntroStarted;
                popup.OutroStartEvent += OnPopupOutroStarted;
            }
            else
            {
                LogIt.Error("PopupManager", "Why are we double adding " + popup + " to the stack?");
            }

            popupStack.Add(popup);

            // If this is the only popup to show
            if (popupStack.Count == 1)
            {
                // Open immediately
                Open(popup);
            }
            // 2+ popup instances are active
            else
            {
                // Close the active popup
                Close(popupStack[popupStack.Count - 2], true);
            }
        }

        /// <summary>
        /// Adds the popup below nothing and closes nothing. It opens immediately only if the stack
        /// was empty; otherwise it waits until it becomes the top. Duplicates are not reported
        /// here.
        /// </summary>
        public void QueuePopup(IPopup popup)
        {
            // Check for duplicate
            if (!popupStack.Contains(popup))
            {
                popup.IntroEndEvent += OnPopupIntroEnded;
                popup.OutroEndEvent += OnPopupOutroEnded;
                popup.IntroStartEvent += OnPopupIntroStarted;
                popup.OutroStartEvent += OnPopupOutroStarted;
            }

            popupStack.Add(popup);

            // If this is the only popup to show
            if (popupStack.Count == 1)
            {
                // Open immediately
                Open(popup);
            }
        }

		public void ClosePopup(IPopup popup)
		{
            LogIt.Log(Time.frameCount + " PopupManager is closing " + popup);

			if(popup == null)
			{
				LogIt.Error("PopupManager", "Cannot close a null popup");
				return;
			}

			int? popupIndex = null;
			for(int i = popupStack.Count - 1; i >= 0; i--)
			{
				if(popupStack[i] == popup)
				{
					popupIndex = i;
					break;
				}
			}

			if(popupIndex == null)
			{
				LogIt.Error("PopupManager", "Can't find popup type " + popup.GetType() + " in stack.");
				return;
			}

			// The popup is removed from the stack even when it is not the top one.
			Close(popup);
		}

		/// <summary>
		/// Clears the stack and flags without hiding popups or removing their handlers.
		/// </summary>
		public void Reset()
		{
			isTransitioningIn = false;
			isTransitioningOut = false;

			popupStack.Clear();
		}

		private void OnPopupIntroStarted(IPopup popup)
		{
			if(PopupIntroStartEvent != null)
			{
				PopupIntroStartEvent(popup);
			}
		}

		private void OnPopupIntroEnded(IPopup popup)
		{
			// Popup intro transition complete
			isTransitioningIn = false;

            if(PopupIntroEndEvent != null)
            {
                PopupIntroEndEvent(popup);
            }

            // If the popup is not at the top of the stack
			if(popupStack.Count > 0 && popupStack[popupStack.Count - 1] != popup)
			{
				Close(popup, true);
			}
		}

		private void OnPopupOutroStarted(IPopup popup)
		{
			if(PopupOutroStartEvent != null)
			{
                PopupOutroStartEvent(popup);
            }
        }

		private void OnPopupOutroEnded(IPopup popup)
		{
			// Popup outro transition complete
			isTransitioningOut = false;

			// Handlers are kept for popups still in the stack, such as those covered by
			// OpenAndGoToFrontOfQueue, so they can be reopened later.
			if(!popupStack.Contains(popup))
			{
				// Save up memory
				popup.IntroEndEvent -= OnPopupIntroEnded;
				popup.OutroEndEvent -= OnPopupOutroEnded;
				popup.IntroStartEvent -= OnPopupIntroStarted;
				popup.OutroStartEvent -= OnPopupOutroStarted;
			}

			if(PopupOutroEndEvent != null)
			{
				PopupOutroEndEvent(popup);
			}

			// If we have another popup in the stack
			if(popupStack.Count > 0)
			{
				LogIt.Log("Attempting to open " + popupStack[popupStack.Count - 1] + " as it is the top popup on the stack.");
				// Open top popup
				Open(popupStack[popupStack.Count - 1]);
			}

			popup.gameObjectActive = false;
		}

		/// <summary>
		/// Open the specified popup.
		/// </summary>
		/// <param name="popup">Popup.</param>
		private void Open(IPopup popup)
		{
			// The GameObject is activated even when a running transition defers the intro. The
			// intro only starts when nothing is transitioning.
			popup.gameObjectActive = true;

            if(isTransitioningIn || isTransitioningOut)
            {
                return;
            }

			isTransitioningIn = true;
			popup.isOn = true;
		}

		/// <summary>
		/// Close the specified popup.
		/// </summary>
		/// <param name="popup">Popup.</param>
		private void Close(IPopup popup, bool removeFromStack = true)
		{
			if(removeFromStack)
			{
				// Remove from stack
				var popupRemoved = popupStack.Remove(popup);

				// If popup could not be removed from stack
				if(!(popupRemoved))
				{
					LogIt.Error("PopupManager", "Close(" + popup + ") could not find " + popup + " in the popupStack.");
				}
			}

			// This is set whether or not the popup leaves the stack. OnPopupOutroEnded clears it.
			isTransitioningOut = true;
			popup.isOn = false;
		}
	}
}
