/*
 * Extends AnimatorPopup with a single close request, CloseEvent. It is raised by the close button,
 * by the back button when dismissOnBackButton is set, by DispatchCloseEvent, or by a tap that
 * starts and ends outside every active rect in uiColliders. The popup never closes itself; whoever
 * listens to CloseEvent must do that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	public class ClosePopup : AnimatorPopup
	{
		public event Action CloseEvent
		{
			// A second listener is still added after the error is logged, so both listeners run on
			// each close.
			add
			{
				if(m_closeEvent != null)
				{
					Debug.LogError("Why are we attaching multiple listeners to " + name + "'s CloseEvent?");
				}

				m_closeEvent += value;
			}

			remove
			{
				m_closeEvent -= value;
			}
		}

		private event Action m_closeEvent;

		public bool dismissOnBackButton;
		public bool dismissOnTapOutsideUICollider;

		public RectTransform[] uiColliders;

		[SerializeField]
		private Button closeButton;

		/// <summary>
		/// Adding the listener here and removing it in OnDisable stops the button from gaining an
		/// extra listener each time the popup is enabled again.
		/// </summary>
		protected virtual void OnEnable()
		{
			closeButton.onClick.AddListener(OnCloseClicked);
		}

		protected virtual void OnDisable()
		{
            if(closeButton)
            {
                closeButton.onClick.RemoveListener(OnCloseClicked);
            }
		}

		protected virtual void OnCloseClicked()
		{
			if(m_closeEvent != null)
			{
                m_closeEvent();
			}
		}

        protected override void OnBackButton()
        {
			// Ignored while the popup is hidden, animating or not interactable.
			if(dismissOnBackButton && isOn && !isTransitioningIn && !isTransitioningOut && interactable)
            {
                OnCloseClicked();
            }
        }

        public void DispatchCloseEvent()
        {
            OnCloseClicked();
        }

        protected virtual void OnTapOutsideUICollider()
        {
            OnCloseClicked();
        }

		Camera renderingCamera;
		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			// Found again at each intro start as the first Camera on this object or a parent,
			// because the hit test in DismissOnTapOutsideUI needs it.
			renderingCamera = GetComponentInParent<Camera>();
		}

		protected override void Update()
		{
			base.Update();

			if(dismissOnTapOutsideUICollider && isOn && !isTransitioningIn && !isTransitioningOut && interactable && renderingCamera && uiColliders.Length > 0)
			{
				DismissOnTapOutsideUI();
			}
		}

		/// <summary>
		/// Holds whether the current press began outside the colliders; it is cleared as soon as
		/// the press moves onto one.
		/// </summary>
		bool wasOutsideUIOnTouchStart;
		private void DismissOnTapOutsideUI()
		{
			// Check that our rect doesn't contain the touch
			bool isTouchingUI = false;
			foreach(var rect in uiColliders)
			{
				if(!rect.gameObject.activeInHierarchy)
				{
					continue;
				}

				// Both the mouse branch and the touch branch below test against
				// Input.mousePosition.
				if(RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition, renderingCamera))
				{
					isTouchingUI = true;
					break;
				}
			}

			if(Input.mousePresent)
			{
				// Started touch outside UI
				if(Input.GetMouseButtonDown(0))
				{
					wasOutsideUIOnTouchStart = !isTouchingUI;
				}
				// Held touch
				else if(wasOutsideUIOnTouchStart && Input.GetMouseButton(0))
				{
					// Example: a press outside sets the flag, dragging onto a collider clears it,
					// and releasing there does nothing, so only a press that stays outside closes
					// the popup.
					wasOutsideUIOnTouchStart = !isTouchingUI;
				}
				// Released touch
				else if(wasOutsideUIOnTouchStart && Input.GetMouseButtonUp(0))
				{
					// Released outside our UI
					if(!isTouchingUI)
					{
						OnCloseClicked();
						wasOutsideUIOnTouchStart = false;
					}
				}
			}
			else
			{
				// Each frame the loop stops at the first touch that begins, moves while the flag
				// is set, or closes the popup.
				for(int i = 0; i < Input.touchCount; ++i)
				{
					Touch touch = Input.GetTouch(i);

					// Started touch outside UI
					if(touch.phase == TouchPhase.Began)
					{
						wasOutsideUIOnTouchStart = !isTouchingUI;
						break;
					}
					// Held touch
					else if(wasOutsideUIOnTouchStart && touch.phase == TouchPhase.Moved)
					{
						wasOutsideUIOnTouchStart = !isTouchingUI;
						break;
					}
					// Released touch
					else if(wasOutsideUIOnTouchStart && touch.phase == TouchPhase.Ended)
					{
						// Released outside our UI
						if(!isTouchingUI)
						{
							OnCloseClicked();
							wasOutsideUIOnTouchStart = false;
							break;
						}
					}
				}
			}
		}
	}
}
