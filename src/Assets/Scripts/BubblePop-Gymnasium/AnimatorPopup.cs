/*
 * Drives the popup's state through the Animator's "isOn" bool and two flags, isTransitioningIn and
 * isTransitioningOut. Setting isOn raises the matching start event, unless that transition is
 * already running, and restarts a single timer that ends the transition. The end dispatchers only
 * act while their flag is set, so whichever comes first, an animation event or the timer, ends the
 * transition and the other does nothing. Subclasses hook the On* virtuals, and Update routes
 * Escape to OnBackButton while the popup is on.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	/// <summary>
	/// A popup shown and hidden through its Animator ("isOn"): turning it on plays the intro, off the outro, and
	/// each transition raises its start and end events. Animation events (AnimatorPopupOutro, or a subclass's own
	/// tweens) may end a transition; when nothing ends it, the popup ends it itself after the transition time, or
	/// popups queued behind it would never open.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class AnimatorPopup : MonoBehaviour, IPopup
	{
		public event Action<IPopup> IntroStartEvent;
		public event Action<IPopup> IntroEndEvent;
		public event Action<IPopup> OutroStartEvent;
		public event Action<IPopup> OutroEndEvent;

		private const string IS_ON_PARAMETER = "isOn";

		[SerializeField]
		private float m_transitionTime = 0.25f;

		/// <summary>
		/// The last value given to isOn. Update reads it, and FinishTransitionLater hands it to the
		/// timer.
		/// </summary>
		private bool m_isOn;
		private bool m_interactable = true;
		private Animator m_animator;
		/// <summary>
		/// The pending end-of-transition timer. There is at most one, because each isOn set stops
		/// the previous one.
		/// </summary>
		private Coroutine m_transition;

		protected Animator animator
		{
			get
			{
				// Unity's bool test also treats a destroyed Animator as missing, so it is looked
				// up again.
				if (!m_animator)
				{
					m_animator = GetComponent<Animator>();
				}
				return m_animator;
			}
		}

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				m_isOn = value;
				if (value)
				{
					// Turning on activates the object first so the intro can play. Nothing in this
					// class deactivates it on off.
					gameObjectActive = true;
				}
				if (animator)
				{
					animator.SetBool(IS_ON_PARAMETER, value);
				}

				// Setting on twice during an intro raises IntroStart only once, but the timer
				// still restarts.
				if (value && !isTransitioningIn)
				{
					DispatchIntroStartEvent();
				}
				else if (!value && !isTransitioningOut)
				{
					DispatchOutroStartEvent();
				}
				FinishTransitionLater();
			}
		}

		public bool interactable
		{
			get { return m_interactable; }
			set
			{
				m_interactable = value;
				CanvasGroup group = GetComponent<CanvasGroup>();
				if (group)
				{
					group.interactable = value;
				}
			}
		}

		public bool isTransitioningIn { get; private set; }
		public bool isTransitioningOut { get; private set; }

		public bool gameObjectActive
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public void DispatchIntroStartEvent()
		{
			// Starting the intro clears the outro flag, so a late OutroEnd from the outro's
			// animation or timer is ignored.
			isTransitioningOut = false;
			isTransitioningIn = true;
			OnIntroStart();
			if (IntroStartEvent != null)
			{
				IntroStartEvent(this);
			}
		}

		public void DispatchIntroEndEvent()
		{
			// This guard makes IntroEnd fire once per intro, whether an animation event or the
			// timer calls first.
			if (!isTransitioningIn)
			{
				return;
			}
			isTransitioningIn = false;
			OnIntroEnd();
			if (IntroEndEvent != null)
			{
				IntroEndEvent(this);
			}
		}

		public void DispatchOutroStartEvent()
		{
			isTransitioningIn = false;
			isTransitioningOut = true;
			OnOutroStart();
			if (OutroStartEvent != null)
			{
				OutroStartEvent(this);
			}
		}

		public void DispatchOutroEndEvent()
		{
			// Same once-only guard as the intro end, keyed on isTransitioningOut.
			if (!isTransitioningOut)
			{
				return;
			}
			isTransitioningOut = false;
			OnOutroEnd();
			if (OutroEndEvent != null)
			{
				OutroEndEvent(this);
			}
		}

		protected virtual void OnIntroStart()
		{
		}

		protected virtual void OnIntroEnd()
		{
		}

		protected virtual void OnOutroStart()
		{
		}

		protected virtual void OnOutroEnd()
		{
		}

		/// <summary>The device's back button (Escape).</summary>
		protected virtual void OnBackButton()
		{
		}

		protected virtual void Update()
		{
			// Escape only counts while the popup is on.
			if (m_isOn && Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackButton();
			}
		}

		private void FinishTransitionLater()
		{
			// Stopping the old timer gives each new transition the full m_transitionTime.
			if (m_transition != null)
			{
				StopCoroutine(m_transition);
				m_transition = null;
			}

			// A coroutine can't be started on an inactive object, so for example turning off a
			// hidden popup ends its outro at once.
			if (gameObject.activeInHierarchy)
			{
				m_transition = StartCoroutine(FinishTransition(m_isOn));
			}
			else
			{
				FinishTransitionNow(m_isOn);
			}
		}

		private IEnumerator FinishTransition(bool on)
		{
			// WaitForSeconds runs on scaled time, so with Time.timeScale at 0 the timer does not
			// advance.
			yield return new WaitForSeconds(m_transitionTime);
			// Cleared before dispatching, so a handler that sets isOn again does not stop this
			// very coroutine.
			m_transition = null;
			FinishTransitionNow(on);
		}

		private void FinishTransitionNow(bool on)
		{
			if (on)
			{
				DispatchIntroEndEvent();
			}
			else
			{
				DispatchOutroEndEvent();
			}
		}
	}
}
